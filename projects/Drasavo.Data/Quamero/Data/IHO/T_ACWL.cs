namespace Quamero.Data.IHO
{
    
}

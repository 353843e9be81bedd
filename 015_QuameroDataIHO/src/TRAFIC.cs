namespace Quamero.Data.IHO
{
   
}

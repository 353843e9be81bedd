namespace Quamero.Data.IHO
{
 

}

namespace Quamero.Data.IHO
{
  

}

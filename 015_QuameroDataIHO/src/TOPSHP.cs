namespace Quamero.Data.IHO
{
}

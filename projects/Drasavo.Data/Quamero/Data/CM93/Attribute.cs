namespace Quamero.Data.CM93
{
}

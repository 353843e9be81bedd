/*
 * Callback type that takes a Parameter from the S-100 portrayal catalogue namespace.
 */
using Quamero.Data.S100.Portrayal_Catalogue;

namespace Quamero.Data.S101.Portrayal_Catalogue
{
    public delegate void OnParameterChanged(Parameter parameter);
}

/*
 * Describes a script rule with its source file path and its list of requires, plus a callback type
 * that takes a Parameter.
 */
using System.Collections.Generic;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    public interface IRule
    {
        string FilePath { get; }

        string Script { get; }

        List<string> GetRequires();
    }

    public delegate void OnParameterChanged(Parameter parameter);
}

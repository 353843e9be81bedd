using System.Reflection;

namespace Drasavo.UI.Utils.Interop
{
    /// <summary>
    /// The product, version, company and copyright of an assembly, read from its attributes
    /// (empty where an attribute is missing).
    /// </summary>
    public class AssemblyInfo
    {
        // ---------------------------------------------------------------------------------------
        private readonly Assembly assembly;

        public AssemblyInfo(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public string Product
        {
            get { return this.assembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty; }
        }

        public string Version
        {
            get { return this.assembly?.GetName().Version?.ToString() ?? string.Empty; }
        }

        public string Company
        {
            get { return this.assembly?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty; }
        }

        public string Copyright
        {
            get { return this.assembly?.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty; }
        }
    }
}

using System;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// A port of departure or destination of a plan, known by its name (as in the port list).
    /// </summary>
    [Serializable]
    public class Port
    {
        public Port()
        {
        }

        public Port(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}

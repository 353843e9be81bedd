/*
 * Hands lists of catalogue codes to Lua scripts. Each Get*Codes method projects one dictionary of
 * the feature catalogue onto its Code strings, logs the count when Debug is set, and returns the
 * list through GetLuArray. LuaProcessor registers these methods as Host functions and sets
 * OnGetLuaArray to the current Lua state's converter, so scripts receive Lua tables; with no
 * converter set, the plain List is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.Lua
{
    public class S100FeatureCatalogueHelper
    {
        /// <summary>
        /// Converts a string list into a Lua value; LuaProcessor replaces it each time it prepares
        /// a Lua state, so it points at the most recently prepared one.
        /// </summary>
        public Func<List<string>, object> OnGetLuaArray;

        private Quamero.Data.S100.S100FeatureCatalogue S101FeatureCatalogue;

        public S100FeatureCatalogueHelper(Quamero.Data.S100.S100FeatureCatalogue S101FeatureCatalogue, bool debug)
        {
            this.S101FeatureCatalogue = S101FeatureCatalogue;
            this.Debug = debug;
        }

        /// <summary>
        /// Turns on count logging in every Get*Codes method.
        /// </summary>
        public bool Debug { get; set; }

        public Quamero.Data.S100.S100FeatureCatalogue FC
        {
            get { return S101FeatureCatalogue; }
        }
        /// <summary>
        /// Codes come in the dictionary's enumeration order, and duplicates are kept if two entries
        /// share a Code.
        /// </summary>
        public object GetFeatureTypeCodes()
        {
            List<string> list = FC.FeatureTypes.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetFeatureTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }
        public object GetInformationTypeCodes()
        {
            List<string> list = FC.InformationTypes.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetInformationTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }
        public object GetSimpleAttributeTypeCodes()
        {
            List<string> list = FC.SimpleAttributes.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetSimpleAttributeTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }
        public object GetComplexAttributeTypeCodes()
        {
            List<string> list = FC.ComplexAttributes.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetComplexAttributeTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }

        public object GetRoleTypeCodes()
        {
            List<string> list = FC.Roles.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetRoleTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }

        public object GetInformationAssociationTypeCodes()
        {
            List<string> list = FC.InformationAssociations.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetInformationAssociationTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }

        public object GetFeatureAssociationTypeCodes()
        {
            List<string> list = FC.FeatureAssociations.Values.Select(c => c.Code).ToList();
            if (Debug)
            {
                Drasavo.Data.Utils.DrasavoLogger.LogInformation($"GetFeatureAssociationTypeCodes  count ={list.Count}");
            }
            return GetLuArray(list);
        }

        /// <summary>
        /// Falls back to the raw List&lt;string&gt; when no converter is set, e.g. when the helper
        /// is used before any Lua state has been prepared.
        /// </summary>
        private object GetLuArray(List<string> array)
        {
            if (this.OnGetLuaArray != null)
            {
                return this.OnGetLuaArray(array);
            }
            else
            {
                return array;
            }
        }

    }
}

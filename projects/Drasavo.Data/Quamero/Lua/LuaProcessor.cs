/*
 * Runs the portrayal rules held as Lua scripts over ENC cells and keeps their drawing output in
 * step with the context parameters. ProcessENC reads the cell's observed-parameter record and
 * picks one of three routes: rebuild the whole cell, portray only features that lack drawing
 * instructions, or rerun only the features tied to a changed parameter. Each run builds a new Lua
 * state in CreateLuaInterface, then InitialiseMain hands the context parameters to Lua and returns
 * PortrayalMain, which is called with an array of feature IDs. Parameter changes update the shared
 * ContextParameters list and reprocess each cell in LoadedENCs.
 */
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Quamero.Data.S100.Portrayal_Catalogue;
using Quamero.Data.S101;
using Quamero.Data.S101.Portrayal_Catalogue;
using NLua;
using NLua.Event;
using LuaDebug = KeraLua.LuaDebug;
using Quamero.Lua51;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Quamero.Lua
{
    using Lua = NLua.Lua;

    public class LuaProcessor
    {
        /// <summary>
        /// Executes a chunk in a throwaway Lua state with no host functions registered and returns
        /// the chunk's return values; the state is disposed by the using block.
        /// </summary>
        public static object[] Run(string luaCommand)
        {
            using (Lua lua = new Lua())
            {
                return lua.DoString(luaCommand);
            }
        }

        /// <summary>
        /// Backing store for ContextParameters; it stays null until the first read or until
        /// SetAppContextParameters accepts a list.
        /// </summary>
        List<ContextParameter> contextParams;

        private readonly S101CatalogueManager s101CatalogueManager;
        /// <summary>
        /// A single catalogue helper serves every Lua state this processor creates;
        /// RegisterHostCallBacks rebinds its array converter to the newest state each time.
        /// </summary>
        private readonly S100FeatureCatalogueHelper s100FeatureCatalogueHelper;
        private readonly bool debug;
        /// <summary>
        /// Set together with debug in the constructor; when true, each new Lua state gets
        /// Lua_DebugHook attached.
        /// </summary>
        private readonly bool debugHook;
        private bool stackTrace;

        /// <summary>
        /// Cells keyed by cell name; ProcessENC adds or replaces the entry, and a context-parameter
        /// change reprocesses each entry and then removes it.
        /// </summary>
        public ConcurrentDictionary<string, S101ENCDataModel> LoadedENCs { get; set; } = new ConcurrentDictionary<string, S101ENCDataModel>();

        public LuaProcessor(
            S101CatalogueManager s101CatalogueManager,
            bool debug = false)
        {
            this.s101CatalogueManager = s101CatalogueManager;
            this.s100FeatureCatalogueHelper = new S100FeatureCatalogueHelper(s101CatalogueManager.S101FeatureCatalouge, debug);
            this.debug = debug;
            if (debug)
            {
                debugHook = true;
            }
        }

        public S101CatalogueManager S101CatalogueManager
        {
            get { return s101CatalogueManager; }
        }

        public Quamero.Data.S100.S100FeatureCatalogue FC
        {
            get { return S101CatalogueManager.S101FeatureCatalouge; }
        }

        public S100FeatureCatalogueHelper S100FeatureCatalogueHelper
        {
            get { return s100FeatureCatalogueHelper; }
        }

        /// <summary>
        /// ProcessENC skips any cell whose name is in this set.
        /// </summary>
        private readonly HashSet<string> failedToCompile = new HashSet<string>();

        /// <summary>
        /// The list is built lazily from the portrayal catalogue's defaults and is shared, so
        /// ContextParameterChanged edits these objects in place and every later Lua state starts
        /// from the edited values.
        /// </summary>
        public List<ContextParameter> ContextParameters
        {
            get
            {
                if (contextParams == null)
                {
                    contextParams = S101CatalogueManager.S101PortrayalCatalogue.CreateContextParametersDefaultsFromPortrayal();
                }
                return contextParams;
            }
        }

        /// <summary>
        /// Invoked after context-parameter-driven reprocessing, both from ProcessENC and from
        /// ContextParameterChanged; if it is left null, nothing is signalled.
        /// </summary>
        public Action OnContextParametersChanged { get; set; }

        /// <summary>
        /// Only drops cells from LoadedENCs; the context parameters and the cells' own data are
        /// left unchanged.
        /// </summary>
        public void Clear()
        {
            this.LoadedENCs.Clear();
        }

        /// <summary>
        /// The stored list is replaced, by reference, only when it has more than ten entries and
        /// every entry has a non-blank Value and Type. A null list, a list of exactly ten, or a
        /// single blank entry leaves the current list in place.
        /// </summary>
        public void SetAppContextParameters(List<ContextParameter> appContextParameters)
        {
            if (appContextParameters == null)
            {
                return;
            }
            bool dataIsValid = appContextParameters.Count > 10;
            foreach (ContextParameter contextParameter in appContextParameters)
            {
                if ((string.IsNullOrWhiteSpace(contextParameter.Value))
                    || (string.IsNullOrWhiteSpace(contextParameter.Type)))
                {
                    dataIsValid = false;
                    break;
                }
            }
            if (dataIsValid)
            {
                this.contextParams = appContextParameters;
            }
        }

        // Returns if processing has occured
        public bool ProcessENC(S101ENCDataModel enc, List<string> featureList = null)
        {
            // A caller-given feature list is always portrayed. Otherwise CheckPortrayalEmitCache
            // decides whether the whole cell needs a run or which parameters changed. If neither
            // applies, features with no DrawingInstructions are collected and portrayed.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // The cell is registered before any check, so a later ParameterChanged reprocesses it
            // even if this call does no work.
            LoadedENCs[enc.S101Cell.Name] = enc;
            bool processed = false;
            bool needsProcessing = false;
            HashSet<ContextParameter> changedContextParams = new HashSet<ContextParameter>();
            if (featureList != null)
            {
                needsProcessing = true;
            }
            else
            {
                (needsProcessing, changedContextParams) = CheckPortrayalEmitCache(enc);
                // No parameter changed, so only features without DrawingInstructions are
                // portrayed; if there are none, needsProcessing stays false and no Lua state is
                // built.
                if (!needsProcessing)
                {
                    featureList = new List<string>();
                    foreach (S101Feature feature in enc.Features.Values)
                    {
                        if (feature.DrawingInstructions == null)
                        {
                            featureList.Add(feature.ID);
                            needsProcessing = true;
                        }
                    }
                }
            }
            // A non-empty changed-parameter set takes precedence over compiling: only the features
            // observing those parameters are rerun, through ContextParamChanged, which builds its
            // own Lua state.
            if (needsProcessing && !failedToCompile.Contains( enc.S101Cell.Name))
            {
                if (changedContextParams.Count == 0)
                {
                    // The state is built per call and disposed by the using block.
                    // CreateLuaInterface must come before InitialiseMain, because the functions
                    // InitialiseMain calls are looked up in the state this call prepares.
                    using (Lua lua = this.CreateLuaInterface(enc))
                    {
                        LuaFunction mainFunction = InitialiseMain(lua);
            
                        // featureList is still null only when CheckPortrayalEmitCache asked for a
                        // run with no changed parameters, e.g. for a cell with no observations
                        // recorded, so the whole cell is compiled.
                        if (featureList == null)
                        {
                            processed = CompileFeatures(enc, lua, mainFunction);
                        }
                        else
                        {
                            CompileFeatures(enc, lua, mainFunction, featureList);
                        }
                    }
                }
                else
                {
                    foreach (var contextParameter in changedContextParams)
                    {
                        // Each changed parameter triggers its own Lua run over the features that
                        // observed it, and each of those runs saves the cell.
                        ContextParamChanged(contextParameter, enc);
                        processed = true;
                    }
                    if (OnContextParametersChanged != null)
                    {
                        this.OnContextParametersChanged();
                    }

                }

            }
            stopwatch.Stop();
            return processed;
        }

        public void ParameterChanged(Parameter parameter)
        {
            // The value is stored even with no loaded cells; cells that are not loaded take it up
            // in their next ProcessENC.
            ContextParameter contextParameter = new ContextParameter(parameter);
            ContextParameterChanged(contextParameter);
        }

        /// <summary>
        /// The cell data file is written only when it is missing; the portrayal cache, built from
        /// the cell as it is now, is rewritten on every call.
        /// </summary>
        public void SaveChanges(S101ENCDataModel enc)
        {
            Quamero.Data.S100.S100_DatabaseReadWriter s100_DatabaseReadWriter = new Quamero.Data.S100.S100_DatabaseReadWriter(this.S101CatalogueManager.WorkingFolder);

            if (!File.Exists(enc.S101Cell.SencFileName))
            {
                Quamero.Data.S100.S100_DatabaseReadWriter.Save(enc, enc.S101Cell.SencFileName);
            }

            Quamero.Data.S100.S100_DatabaseReadWriter.Save(new S101ENCPortrayalCache(enc), enc.S101Cell.PortrayalCacheFileName);
        }

        /// <summary>
        /// Portrays every feature with no FeatureDrawingInstruction in a single PortrayalMain call
        /// that receives their IDs as one Lua array; if none are pending, main still runs with an
        /// empty array. Any failure, including a null mainFunction from InitialiseMain, is logged
        /// and yields false.
        /// </summary>
        bool CompileFeatures(S101ENCDataModel enc, Lua lua, LuaFunction mainFunction)
        {
            bool processed = false;
            Dictionary<string, S101Feature>.ValueCollection features = enc.Features.Values;
            try
            {
                List<string> featuresToDo = new List<string>();
                foreach (S101Feature feature in features)
                {
                    if (feature.FeatureDrawingInstruction == null)
                    {
                        featuresToDo.Add(feature.ID);
                    }
                }
                LuaHelper luaHelper = new LuaHelper(lua);
                object lf = luaHelper.GetLuaArray(featuresToDo);

                mainFunction.Call(lf);
                processed = true;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return processed;
        }

        bool CompileFeaturesForDebug(S101ENCDataModel enc, Lua lua, LuaFunction mainFunction)
        {
            bool processed = false;
            int count = 0;
            int index = 0;
            foreach (S101Feature feature in enc.Features.Values.Where(f => f.Identifier == 2906))
            {
                try
                {
                    List<string> featuresToDo = new List<string>();
                    if (feature.FeatureDrawingInstruction == null)
                    {
                        count++;
                        featuresToDo.Add(feature.ID);
                        LuaHelper luaHelper = new LuaHelper(lua);
                        object lf = luaHelper.GetLuaArray(featuresToDo);

                        mainFunction.Call(lf);
                        processed = true;
                        index++;
                    }

                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
            return processed;
        }

        /// <summary>
        /// Portrays exactly the given IDs in one PortrayalMain call, without checking whether they
        /// already have drawing instructions; a failure is logged and returns false.
        /// </summary>
        bool CompileFeatures(S101ENCDataModel enc, Lua lua, LuaFunction mainFunction, List<string> featurerList)
        {
            bool processed = false;
            try
            {
                LuaHelper luaHelper = new LuaHelper(lua);
                object lf = luaHelper.GetLuaArray(featurerList);
                mainFunction.Call(lf);
                processed = true;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return processed;
        }
        void Test(Lua lua, object item)
        {
            StringBuilder intro = new StringBuilder();
            intro.Append("function MyItemTest(item) ");
            intro.Append("Debug.Trace('Test') ");
            intro.Append("Debug.Trace('Test 1 '..item.Type) ");
            intro.Append("Debug.Trace('Test 2 '..item.Code) ");
            intro.Append("Debug.Trace('Test 3 '..#item.AttributeBindings) ");
            intro.Append("Debug.Trace( item.AttributeBindings['information'].AttributeCode) ");
            intro.Append("end ");
            lua.DoString(intro.ToString());
            lua.GetFunction("MyItemTest").Call(item);
        }

        static LuaFunction GetFunction(Lua lua, string functionName)
        {
            return lua.GetFunction(functionName);
        }

        /// <summary>
        /// Turns each context parameter into a Lua object through PortrayalCreateContextParameter,
        /// passing the value lower-cased (e.g. "True" becomes "true"). It then hands the resulting
        /// array to PortrayalInitializeContextParameters and returns the global PortrayalMain. On
        /// any failure it logs and returns null, so the caller's later Call throws inside that
        /// caller's own handler.
        /// </summary>
        LuaFunction InitialiseMain(Lua lua)
        {
            try
            {
                List<object> array = new List<object>();

                foreach (ContextParameter contextParameter in ContextParameters)
                {
                    object contextparam = LuaProcessor.GetFunction(lua, "PortrayalCreateContextParameter")
                      .Call(contextParameter.Name, contextParameter.Type, contextParameter.Value.ToLower())[0];
                    array.Add(contextparam);
                }
                LuaHelper luaHelper = new LuaHelper(lua);
                object contextParams = luaHelper.GetLuaArray(array);

                LuaProcessor.GetFunction(lua, "PortrayalInitializeContextParameters")
                .Call(contextParams);
                LuaFunction mainFunction = (LuaFunction)lua["PortrayalMain"];
                return mainFunction;

            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return null;
        }

        void HelloWorld(Lua lua)
        {
            lua.DoString("function HelloWorld() "
                               + " return 'Hello World from Lua!' "
                             + "end");
            lua.GetFunction("HelloWorld").Call();
        }

        /// <summary>
        /// Order matters here. The package path is set before the template script runs, so require
        /// can find rule modules in RulesFolder. RegisterHostEncCallBacks follows the script
        /// because it calls the Lua function GetUnknownAttributeString. Errors are logged and the
        /// partly prepared state is still returned.
        /// </summary>
        Lua CreateLuaInterface(S101ENCDataModel enc)
        {
            Lua lua = null;
            try
            {
                lua = new Lua();
                string rulesFolder = s101CatalogueManager.RulesFolder;

                SetPackagePath(lua, rulesFolder);

                RegisterHostCallBacks(lua, S100FeatureCatalogueHelper);

                LuaCallBack luaCallBack = new LuaCallBack(lua, this.FC);
                luaCallBack.Debug = debug;
                RegisterHostCallBacks(lua, luaCallBack);

                // Takes the first rule whose RuleType equals topleveltemplate, ignoring case; if
                // there is none, the default pair has a null Value and the next line throws into
                // the catch below.
                KeyValuePair<string, Rule> keyValuePair = S101CatalogueManager.S101PortrayalCatalogue.Rules.Where(r => string.Equals(r.Value.RuleType, "topleveltemplate", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();

                lua.DoString(keyValuePair.Value.Script);

                RegisterHostEncCallBacks(lua, enc, luaCallBack);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return lua;
        }

        /// <summary>
        /// Appends a search pattern so that require("name") also tries name.lua in the folder; e.g.
        /// folder rules turns the path into "&lt;existing&gt;;rules/?.lua", with Path.Combine
        /// choosing the platform separator.
        /// </summary>
        void SetPackagePath(Lua lua, string folder)
        {

            string packagePath = lua["package.path"].ToString();
            lua["package.path"] = packagePath + ";" + Path.Combine(folder, "?.lua");
            packagePath = lua["package.path"].ToString();
        }

        (bool, HashSet<ContextParameter>) CheckPortrayalEmitCache(S101ENCDataModel enc)
        {
            // Compares the current context parameters with the cell's settings, which map a
            // parameter name to a key that also indexes ObservedParameters and whose part after
            // ':' is the recorded value. When a value differs, the observing features lose their
            // DrawingInstructions and the parameter is reported as changed.
            bool hasChange = false;
            HashSet<ContextParameter> changedParms = new HashSet<ContextParameter>();
            try
            {
                // Nothing is recorded, so a run is requested with an empty changed set, which
                // sends ProcessENC to compile the whole cell.
                if (enc.ObservedParameters.Count == 0)
                {
                    return (true, changedParms);
                }
                Dictionary<string, string> fileParams = enc.GetSettingDictionary();
                foreach (ContextParameter contextParameter in ContextParameters)
                {
                    if (fileParams.ContainsKey(contextParameter.Name))
                    {
                        string key = fileParams[contextParameter.Name];
                        string[] parts = key.Split(":".ToCharArray());
                        if (parts.Length > 1)
                        {
                            // The comparison ignores case, so key X:TRUE matches value true; key
                            // X:30 against value 20 differs, so the features listed under
                            // ObservedParameters["X:30"] are cleared.
                            if (contextParameter.Value.ToLower() != parts[1].ToLower())
                            {
                                foreach (string id in enc.ObservedParameters[key])
                                {
                                    try
                                    {
                                        enc.Features[id].DrawingInstructions = null;
                                    }
                                    catch
                                    {

                                    }
                                }
                                changedParms.Add(contextParameter);
                                hasChange = true;
                            }
                        }
                        else
                        {
                            // A key with no value part cannot be compared, so its observers are
                            // cleared and a run is requested. Changes already collected are
                            // returned as well; if there are any, ProcessENC reruns only those
                            // instead of the whole cell.
                            foreach (string id in enc.ObservedParameters[key])
                            {
                                try
                                {
                                    enc.Features[id].DrawingInstructions = null;
                                }
                                catch
                                {

                                }
                            }
                            return (true, changedParms);
                        }
                        // A key that is observed by no feature is reported as changed even when
                        // its value matches. A key missing from ObservedParameters throws, which
                        // ends the scan through the outer catch and keeps what was found so far.
                        if (enc.ObservedParameters[key].Count == 0)
                        {
                            changedParms.Add(contextParameter);
                            return (true, changedParms);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return (hasChange, changedParms);
        }

        /// <summary>
        /// Stores the new value on the first parameter with the same name; an unknown name stores
        /// nothing. Every loaded cell is then reprocessed for that parameter and dropped from
        /// LoadedENCs, and ConcurrentDictionary allows removal during this enumeration.
        /// </summary>
        private void ContextParameterChanged(ContextParameter contextParameter)
        {
            foreach (ContextParameter param in ContextParameters)
            {
                if (param.Name == contextParameter.Name)
                {
                    param.Value = contextParameter.Value;
                    break;
                }
            }

            foreach (S101ENCDataModel changedENC in LoadedENCs.Values)
            {
                ContextParamChanged(contextParameter, changedENC);
                LoadedENCs.Remove(changedENC.S101Cell.Name, out _);
            }
            if (OnContextParametersChanged != null)
            {
                this.OnContextParametersChanged();
            }
        }

        /// <summary>
        /// Reruns only the features that observed this parameter's key in the cell. TryRemove takes
        /// the observer set out, so a second call for the same key finds nothing and does no work.
        /// A fresh state is initialised with all context parameters, PortrayalSetContextParameter
        /// is called with the modified value lower-cased, and then PortrayalMain runs on those IDs.
        /// The cell is saved only when something was rerun.
        /// </summary>
        private void ContextParamChanged(ContextParameter contextParameterModified, S101ENCDataModel enc)
        {
            try
            {
                Dictionary<string, string> fileParams = enc.GetSettingDictionary();
                if (fileParams.ContainsKey(contextParameterModified.Name))
                {
                    string key = fileParams[contextParameterModified.Name];
                    List<string> featuresToDo = new List<string>();
                    if (enc.ObservedParameters.TryRemove(key, out HashSet<string> items))
                    {
                        foreach (string featureID in items)
                        {
                            featuresToDo.Add(featureID);
                        }
                    }
                    if (featuresToDo.Count > 0)
                    {
                        using (Lua lua = this.CreateLuaInterface(enc))
                        {

                            LuaFunction mainFunction = InitialiseMain(lua);

                            LuaFunction setContextParam = GetFunction(lua, "PortrayalSetContextParameter");
                            setContextParam.Call(contextParameterModified.Name, contextParameterModified.Value.ToLower());

                            LuaHelper helper = new LuaHelper(lua);
                            object lf = helper.GetLuaArray(featuresToDo);

                            mainFunction.Call(lf);
                        }
                        SaveChanges(enc);
                    }
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }

        }

        /// <summary>
        /// Binds the shared catalogue helper to this state by replacing its array converter, so
        /// code lists come back as tables of this state. It then registers seven Host functions by
        /// looking up the helper's methods by name, so a renamed C# method must also be renamed
        /// here.
        /// </summary>
        void RegisterHostCallBacks(Lua lua, S100FeatureCatalogueHelper s101FeatureCatalougeHelper)
        {
            s101FeatureCatalougeHelper.OnGetLuaArray = new LuaHelper(lua).GetLuaArray;
            lua.RegisterFunction("HostGetFeatureTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetFeatureTypeCodes"));
            lua.RegisterFunction("HostGetInformationTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetInformationTypeCodes"));
            lua.RegisterFunction("HostGetSimpleAttributeTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetSimpleAttributeTypeCodes"));
            lua.RegisterFunction("HostGetComplexAttributeTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetComplexAttributeTypeCodes"));
            lua.RegisterFunction("HostGetRoleTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetRoleTypeCodes"));
            lua.RegisterFunction("HostGetInformationAssociationTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetInformationAssociationTypeCodes"));
            lua.RegisterFunction("HostGetFeatureAssociationTypeCodes", s101FeatureCatalougeHelper, typeof(S100FeatureCatalogueHelper).GetMethod("GetFeatureAssociationTypeCodes"));
        }

        /// <summary>
        /// Builds a new S101ENCHelper for this cell around the string that
        /// GetUnknownAttributeString returns. It wires the helper's array and geometry constructors
        /// to this state's LuaHelper and to the LuaCallBack, then registers eighteen Host functions
        /// on it. The helper replaces the one from any earlier state.
        /// </summary>
        void RegisterHostEncCallBacks(Lua lua, S101ENCDataModel enc, LuaCallBack lcb)
        {
            string s = lua.GetFunction("GetUnknownAttributeString").Call()[0].ToString();
            s101ENCHelper = new S101ENCHelper(enc, s);
            s101ENCHelper.Debug = debug;
            LuaHelper luaHelper = new LuaHelper(lua);
            s101ENCHelper.OnGetLuaArray = new CreateLuaArrayString(luaHelper.GetLuaArray);
            s101ENCHelper.OnCreateLuaArray = new CreateLuaArray(luaHelper.GetLuaArray);
            s101ENCHelper.OnCreateSpatialAssociation = new CreateSpatialAssociation(lcb.CreateSpatialAssociation);
            s101ENCHelper.OnCreatePoint = new CreatePoint(lcb.CreatePoint);
            s101ENCHelper.OnCreateMultiPoint = new CreateMultiPoint(lcb.CreateMultiPoint);
            s101ENCHelper.OnCreateCurveSegment = new CreateCurveSegment(lcb.CreateCurveSegment);
            s101ENCHelper.OnCreateCurve = new CreateCurve(lcb.CreateCurve);
            s101ENCHelper.OnCreateCompositeCurve = new CreateCompositeCurve(lcb.CreateCompositeCurve);
            s101ENCHelper.OnCreateSurface = new CreateSurface(lcb.CreateSurface);
            s101ENCHelper.OnCreateArcByCenterPoint = new CreateArcByCenterPoint(lcb.CreateArcByCenterPoint);
            s101ENCHelper.OnCreateCircleByCenterPoint = new CreateCircleByCenterPoint(lcb.CreateCircleByCenterPoint);

            // Lua names and C# method names differ in places, e.g.
            // HostInformationAssociatedInformationIDs calls
            // InformationGetAssociatedInformationIDs.
            lua.RegisterFunction("HostGetFeatureIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("GetFeatureIDs"));
            lua.RegisterFunction("HostFeatureGetCode", s101ENCHelper, typeof(S101ENCHelper).GetMethod("FeatureGetCode"));
            lua.RegisterFunction("HostGetInformationTypeIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("GetInformationTypeIDs"));
            lua.RegisterFunction("HostInformationTypeGetCode", s101ENCHelper, typeof(S101ENCHelper).GetMethod("InformationTypeGetCode"));
            lua.RegisterFunction("HostFeatureGetSimpleAttribute", s101ENCHelper, typeof(S101ENCHelper).GetMethod("FeatureGetSimpleAttribute"));
            lua.RegisterFunction("HostFeatureGetComplexAttributeCount", s101ENCHelper, typeof(S101ENCHelper).GetMethod("FeatureGetComplexAttributeCount"));
            lua.RegisterFunction("HostFeatureGetSpatialAssociations", s101ENCHelper, typeof(S101ENCHelper).GetMethod("FeatureGetSpatialAssociations"));
            lua.RegisterFunction("HostFeatureGetAssociatedFeatureIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("FeatureGetAssociatedFeatureIDs"));
            lua.RegisterFunction("HostFeatureGetAssociatedInformationIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("FeatureGetAssociatedInformationIDs"));
            lua.RegisterFunction("HostInformationAssociatedInformationIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("InformationGetAssociatedInformationIDs"));
            lua.RegisterFunction("HostGetSpatialIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("GetSpatialIDs"));
            lua.RegisterFunction("HostGetSpatial", s101ENCHelper, typeof(S101ENCHelper).GetMethod("GetSpatial"));
            lua.RegisterFunction("HostSpatialGetAssociatedInformationIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("SpatialGetAssociatedInformationIDs"));
            lua.RegisterFunction("HostSpatialGetAssociatedFeatureIDs", s101ENCHelper, typeof(S101ENCHelper).GetMethod("SpatialGetAssociatedFeatureIDs"));
            lua.RegisterFunction("HostInformationTypeGetSimpleAttribute", s101ENCHelper, typeof(S101ENCHelper).GetMethod("InformationTypeGetSimpleAttribute"));
            lua.RegisterFunction("HostInformationTypeGetComplexAttributeCount", s101ENCHelper, typeof(S101ENCHelper).GetMethod("InformationTypeGetComplexAttributeCount"));
            lua.RegisterFunction("HostSpatialRelate", s101ENCHelper, typeof(S101ENCHelper).GetMethod("SpatialRelate"));
            lua.RegisterFunction("HostPortrayalEmit", s101ENCHelper, typeof(S101ENCHelper).GetMethod("PortrayalEmit"));

        }

        S101ENCHelper s101ENCHelper { get; set; }

        /// <summary>
        /// The four type-info functions are registered in every state. The debugger entry and watch
        /// functions are added only when debug is set, and the hook only when debugHook is set.
        /// </summary>
        void RegisterHostCallBacks(Lua lua, LuaCallBack luaCallBack)
        {
            lua.RegisterFunction("HostGetFeatureTypeInfo", luaCallBack, typeof(LuaCallBack).GetMethod("GetFeatureTypeInfo"));
            lua.RegisterFunction("HostGetInformationTypeInfo", luaCallBack, typeof(LuaCallBack).GetMethod("GetInformationTypeInfo"));
            lua.RegisterFunction("HostGetSimpleAttributeTypeInfo", luaCallBack, typeof(LuaCallBack).GetMethod("GetSimpleAttributeTypeInfo"));
            lua.RegisterFunction("HostGetComplexAttributeTypeInfo", luaCallBack, typeof(LuaCallBack).GetMethod("GetComplexAttributeTypeInfo"));
            if (debug)
            {
                lua.RegisterFunction("HostDebuggerEntry", luaCallBack, typeof(LuaCallBack).GetMethod("HostDebuggerEntry"));
                lua.RegisterFunction("HostDebuggerWatch", luaCallBack, typeof(LuaCallBack).GetMethod("HostDebuggerWatch"));
            }
            if (debugHook)
            {
                lua.DebugHook += Lua_DebugHook;
                LuaDebug d = new LuaDebug();
                lua.GetStack(0, ref d);
            }
        }

        void Lua_DebugHook(object sender, DebugHookEventArgs e)
        {
            if (stackTrace)
            {
                stackTrace = false;
            }
        }
    }
}

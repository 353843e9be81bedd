/*
 * Builds Lua tables that describe feature catalogue entries and geometry by calling global Lua
 * functions, such as CreateItem or CreatePoint, that must already be defined in the wrapped NLua
 * state. The Get*Info methods look a code up in the catalogue and then build nested objects
 * bottom-up: items, attribute bindings, roles and associations, then named, object and feature or
 * information types. Each level feeds its Lua return value into the next call. .NET lists are
 * turned into Lua array tables either by running generated Lua source or by a generated
 * CreateArray function. All of these helpers overwrite the Lua globals myLuaArray, myArray and
 * CreateArray.
 */
using NLua;
using Quamero.Data.S100;
using Quamero.Data.S101;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using Drasavo.Data.General;
using Drasavo.Data.Utils;

namespace Quamero.Lua51
{
    using Lua = NLua.Lua;

    /// <summary>
    /// Class to provide lua callback functions
    /// </summary>
    public class LuaCallBack
	{
		/// <summary>
		/// Catalogue that the Get*Info and binding methods use to resolve feature, information,
		/// attribute, role and association codes.
		/// </summary>
		readonly S100FeatureCatalogue fc;
		/// <summary>
		/// Lua state in which every lookup and generated chunk runs; the global Create* functions
		/// are fetched from it by name on every call.
		/// </summary>
		readonly Lua lua;
		public LuaCallBack(Lua lua, S100FeatureCatalogue fc)
		{
			this.fc = fc;
			this.lua = lua;
		}
		/// <summary>
		/// In the shown code, this only controls the extra logging in CreateSpatialAssociation.
		/// </summary>
		public bool Debug { get; set; }
		public S100FeatureCatalogue FC { get {return fc; } }

		/// <summary>
		/// An explicit object[] is needed because the integer and string elements have no common
		/// type for new[]; as with every wrapper here, the first Lua return value is the result.
		/// </summary>
		public object CreateAttributeConstraints( int stringLength, string textPattern, string rangeLower, string rangeUpper, string rangeClosure, int precision)
		{
			return GetFunction("CreateAttributeConstraints").Call(new object[] {stringLength, textPattern, rangeLower, rangeUpper , rangeClosure, precision })[0];
		}
		public object CreateSpatialAssociation(string spatialType, string spatialID, string orientation, int? scaleMinimum = null, int? scaleMaximum = null)
		{
			if (Debug) DrasavoLogger.LogInformation("LuaCallBack.CreateSpatialAssociation  type = " + spatialType + "  , id = " + spatialID + " , orientation = " + orientation);
			return GetFunction("CreateSpatialAssociation").Call(new object[] {spatialType, spatialID, orientation, scaleMinimum, scaleMaximum})[0];
		}
		/// <summary>
		/// Coordinates are sent as invariant-culture strings, so the decimal separator is always
		/// '.' whatever the locale. A GM_Point sends X and Y, a GM_Point3 adds Z, and any other
		/// input skips Lua and returns null.
		/// </summary>
		public object CreatePoint(IGM_Object point)
		{
			object result = null;
			var p2 = point as GM_Point;
			if(p2 != null)
			{
				result = GetFunction("CreatePoint").Call(new object[] { p2.X.ToString(CultureInfo.InvariantCulture), p2.Y.ToString(CultureInfo.InvariantCulture) })[0];
			}
			else
			{
				var p3 = point as GM_Point3;
				if (p3 != null)
				{
					result = GetFunction("CreatePoint").Call(new object[] { p3.X.ToString(CultureInfo.InvariantCulture), p3.Y.ToString(CultureInfo.InvariantCulture), p3.Z.ToString(CultureInfo.InvariantCulture) })[0];
				}
			}
			return result;
		}
		public object CreateMultiPoint(object points)
		{
			return GetFunction("CreateMultiPoint").Call(new[] { points })[0];
		}

		public object CreateCurveSegment(object controlPoints, string interpolation)
		{
			return GetFunction("CreateCurveSegment").Call(new[] { controlPoints, interpolation })[0];
		}
		public object CreateCurve(object startPoint, object endPoint, object segments)
		{
			return GetFunction("CreateCurve").Call(new[] { startPoint, endPoint, segments })[0];
		}
		public object CreateCompositeCurve(object curveAssociations)
		{
			return GetFunction("CreateCompositeCurve").Call(new[] { curveAssociations })[0];
		}
		public object CreateSurface(object exteriorRing, object interiorRings)
		{
			return GetFunction("CreateSurface").Call(new[] { exteriorRing, interiorRings })[0];
		}
		public object CreateArcByCenterPoint(object centerPoint, float radius, float startAngle, float angularDistance)
		{
			return GetFunction("CreateArcByCenterPoint").Call(new[] { centerPoint, radius, startAngle, angularDistance })[0];
		}
		public object CreateCircleByCenterPoint(object centerPoint, float radius, float startAngle, float angularDistance)
		{
			return GetFunction("CreateCircleByCenterPoint").Call(new[] { centerPoint, radius, startAngle, angularDistance })[0];
		}

		/// <summary>
		/// The alias list is first built into a Lua string table, so Lua receives a table rather
		/// than a .NET list.
		/// </summary>
		object CreateItem(string code, string name, string definition, string remarks, List<string> alias)
		{
			var alias2 = GetLuaArray(alias);
			return GetFunction("CreateItem").Call(new[] { code, name, definition, remarks, alias2 })[0];
		}

		/// <summary>
		/// Builds the Lua item and the attribute-binding table first, and the Lua named type then
		/// wraps them.
		/// </summary>
		object CreateNamedType(FC_Item fc_item, bool isAbstract, List<FC_AttributeBinding> attributeBindings)
		{
			var item = CreateItem(fc_item);
			var bindings = CreateAttributeBindings(attributeBindings);			
			return lua.GetFunction("CreateNamedType").Call(new object[] { item, isAbstract, bindings })[0];
		}
		object CreateObjectType(object namedType, object informationBindings)
		{
			return GetFunction("CreateObjectType").Call(new[] { namedType, informationBindings })[0];
		}

		public object CreateInformationType(object objectType, string superType, List<string> subType)
		{
			object subType2 = GetLuaArray(subType);
			return GetFunction("CreateInformationType").Call(new[] { objectType, superType, subType2 })[0];
		}
		/// <summary>
		/// Unlike the other type constructors, superType and subType are passed through as given
		/// and are not converted with GetLuaArray.
		/// </summary>
		public object CreateFeatureType(object objectType, string featureUseType, object permittedPrimitives , object featureBindings, string superType = null, string[] subType = null)
		{
			return GetFunction("CreateFeatureType").Call(new[] { objectType, featureUseType, permittedPrimitives, featureBindings, superType, subType })[0];
		}
		public object CreateInformationAssociation(object namedType, object roles, string superType, List<string> subType)
		{
			var subType2 = GetLuaArray(subType);
			return GetFunction("CreateInformationAssociation").Call(new[] { namedType, roles, superType, subType2 })[0];
		}
		public object CreateFeatureAssociation(object namedType, object roles, string superType, List<string> subtype)
		{
			var subType2 = GetLuaArray(subtype);
			return GetFunction("CreateFeatureAssociation").Call(new[] { namedType, roles, superType, subType2 })[0];
		}

		/// <summary>
		/// Every role becomes a Lua item first; the Lua CreateRole call receives only that item.
		/// </summary>
		public object CreateRole(FC_Role role)
		{				
			var item = CreateItem(role);
			return GetFunction("CreateRole").Call(new[] { item })[0];
		}

		public object CreateSimpleAttribute(object item, string valueType, string uom, string quantitySpecification, object attributeConstraints, object listedValues)
		{
			return GetFunction("CreateSimpleAttribute").Call(new[] {item, valueType, uom, quantitySpecification, attributeConstraints, listedValues })[0];
		}

		public object CreateComplexAttribute(object item, object subAttributeBindings)
		{
			return GetFunction("CreateComplexAttribute").Call(new[] { item, subAttributeBindings })[0];
		}

		public object CreateListedValue(string label, string definition, int code, string remarks, List<string> aliases)
		{
			object aliases2 = GetLuaArray(aliases);
			return GetFunction("CreateListedValue").Call(new[] {label, definition, code, remarks, aliases2 })[0];
		}

		public object CreateAttributeBinding(string attributeCode, int lowerMultiplicity, int upperMultiplicity, bool sequential, int[] permittedValues)
		{
			return GetFunction("CreateAttributeBinding").Call(new object[] { attributeCode, lowerMultiplicity, upperMultiplicity, sequential, permittedValues })[0];
		}

		public object CreateInformationBinding(string[] informationTypeCode, int lowerMultiplicity, int upperMultiplicity, string roleType, string role, string association)
		{
			return GetFunction("CreateInformationBinding").Call(new object[] { informationTypeCode, lowerMultiplicity, upperMultiplicity, roleType, role, association })[0];
		}
		object CreateFeatureBinding(string[] featureTypeCode, int lowerMultiplicity, int upperMultiplicity, string roleType, string role, string association)
		{
			return GetFunction("CreateFeatureBinding").Call(new object[] { featureTypeCode, lowerMultiplicity, upperMultiplicity, roleType, role, association })[0];
		}
		/// <summary>
		/// Gets feature catalogue information on a feature and it's inherited attributes.
		/// </summary>
		/// <param name="featureCode">Parameter is the code for the feature to get information on.</param>
		/// <returns>lua-object describing the feature type, or null if the code is not found.</returns>
		public object GetFeatureTypeInfo(string featureCode)
		{
			object result = null;
			// A code that is not in FeatureTypes returns null without any Lua call.
			if (FC.FeatureTypes.TryGetValue(featureCode, out FC_FeatureTypeInfo featureType))
			{
				try
				{
					var fc_StoredIn = featureType;
					// The feature type itself serves as the named type, and its information
					// bindings become the object type's association table.
					var objectType = CreateObjectType(fc_StoredIn, featureType.InformationBindings);

					result = CreateFeatureType(objectType, featureType);
				}
				catch (Exception ex)
				{
					// Any failure while building is reported to ExceptionHandler and the method
					// returns null.
					new ExceptionHandler(ex);
				}
			}
			return result;
		}

		public object GetInformationTypeInfo(string code)
		{
			object result = null;
			try
			{
				// Unlike GetFeatureTypeInfo, the lookup is inside the try, so whatever the lookup
				// throws for a code is handled the same way as a Lua failure, and the method
				// returns null.
				var infoType = FC.InformationTypes[code];
				// Information types are built with no information bindings, an empty supertype and
				// no subtypes.
				var objectType = CreateObjectType(infoType, new List<FC_InformationBinding>());
				const string superType = "";
				var subType = new List<string>();
				result = CreateInformationType(objectType, superType, subType);
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return result;
		}

		public object GetSimpleAttributeTypeInfo(string code)
		{
			object result = null;
			object valuesTable = null;
			try
			{
				var simpleAttribute = FC.SimpleAttributes[code];
				var item = CreateItem(simpleAttribute);
				// A missing unit or quantity specification becomes an empty string rather than
				// null before it reaches Lua.
				var uom = simpleAttribute.UnitOfMeasure != null ? simpleAttribute.UnitOfMeasure.Name : string.Empty;
				var quantitySpecification = simpleAttribute.QuantitySpecification != null ? simpleAttribute.QuantitySpecification : string.Empty;
				List<object> constraints = new List<object>();
				object array;
				foreach (var cons in simpleAttribute.Constraints)
				{
					// Only constraints that have a Range produce a Lua constraint object; any
					// others are left out of the table.
					if (cons.Range != null)
					{
						// If one constraint's Lua call fails, that constraint is dropped and the
						// loop goes on with the next one.
						try
						{
							var res = CreateAttributeConstraints(cons.StringLength, cons.TextPattern, cons.Range.LowerBound, cons.Range.UpperBound, cons.Range.Closure, cons.Precision);
							constraints.Add(res);
						}
						catch{}
					}
				}
				array = GetLuaArray(constraints);
				// The catalogue's listed values are turned into a table of Lua listed-value
				// objects, in the dictionary's enumeration order.
				valuesTable = CreateListValues(simpleAttribute.ListedValues.Values.ToList());
				result = CreateSimpleAttribute(item, simpleAttribute.ValueType, uom, quantitySpecification, array, valuesTable);
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return result;
		}

		public object GetComplexAttributeTypeInfo(string code)
		{
			object result = null;
			try
			{
				var complexAttribute = FC.ComplexAttributes[code];
				List<object> listAttributeBindings = new List<object>();
				foreach (var subBind in complexAttribute.SubAttributeBindings)
				{
					// Each sub-attribute binding becomes a Lua attribute binding with its
					// multiplicity bounds and permitted value codes.
					var attrBinding = CreateAttributeBinding(subBind.Attribute, subBind.Multiplicity.Lower, subBind.Multiplicity.Upper, subBind.IsSequential, subBind.PermittedValues.ToArray());
					listAttributeBindings.Add(attrBinding);
				}
				var bindings = GetLuaArray(listAttributeBindings);
				result = CreateComplexAttribute(CreateItem(complexAttribute), bindings);
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}
			return result;
		}

		/// <summary>
		/// CreateItem of FC_Item
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		object CreateItem(FC_Item item)
		{
			return CreateItem(item.Code, item.Name, item.Definition, item.Remarks, item.Alias);
		}

		/// <summary>
		/// CreateFeatureType using feature catalogue FC_FeatureTypeInfo
		/// </summary>
		/// <param name="objectType"></param>
		/// <param name="featureTypeInfo"></param>
		/// <returns></returns>
		public object CreateFeatureType(object objectType, FC_FeatureTypeInfo featureTypeInfo)
		{
			// The feature bindings and the permitted primitives are converted to Lua tables, and
			// then the general overload is called with no supertype or subtypes.
			var fbs = CreateFeatureBindings(featureTypeInfo.FeatureBindings);
			var pps = GetLuaArray(featureTypeInfo.PermittedPrimitives);
			return CreateFeatureType(objectType, featureTypeInfo.FeatureUse, pps, fbs);
		}


		/// <summary>
		/// The order matters because the named type and the information-binding table must exist as
		/// Lua values before the object type can wrap them.
		/// </summary>
		object CreateObjectType(FC_NamedType fc_namedType, List<FC_InformationBinding> informationBindings)
		{
			var namedType = CreateNamedType(fc_namedType, fc_namedType.IsAbstract, fc_namedType.AttributeBindings);
			var infoBindings = CreateInfomrationBindings(informationBindings);
			return CreateObjectType(namedType, infoBindings);
		}


		object CreateAttributeBindings(List<FC_AttributeBinding> bindings)
		{
			List<object> list = new List<object>();
			foreach (var binding in bindings)
			{
				var attrBinding = CreateAttributeBinding(binding.Attribute, binding.Multiplicity.Lower, binding.Multiplicity.Upper, binding.IsSequential, binding.PermittedValues.ToArray());
				list.Add(attrBinding);
			}
			return GetLuaArray(list);
		}

		/// <summary>
		/// Each information binding becomes a Lua information association. A binding whose role or
		/// association code cannot be resolved, or whose Lua calls fail, is reported and skipped,
		/// and the rest are still returned.
		/// </summary>
		object CreateInfomrationBindings(List<FC_InformationBinding> bindings)
		{
			var infoBindings = new List<object>();
			foreach (var binding in bindings)
			{
				try
				{
					var role = FC.Roles[binding.Role];

					var role2 = CreateRole(role);
					var fc_assocInfo = FC.InformationAssociations[binding.Association];
					var roles = new List<object>();

					// Every role code on the association is resolved through the catalogue and
					// turned into a Lua role, so the association carries all of its roles.
					foreach (var roleCode in fc_assocInfo.Roles)
					{
						var fc_role = FC.Roles[roleCode];
						var luaRole = CreateRole(fc_role);
						roles.Add(luaRole);
					}
					var superType = "";
					var subType = new List<string>();
					var lrs = GetLuaArray(roles);
					var thisAssociation = CreateInformationAssociation(fc_assocInfo, lrs, superType, subType);
					infoBindings.Add(thisAssociation);
				}
				catch (Exception ex)
				{
					new ExceptionHandler(ex);
				}
			}
			return GetLuaArray(infoBindings);
		}
		/// <summary>
		/// Works like CreateInfomrationBindings, but it resolves associations from
		/// FeatureAssociations and builds Lua feature associations.
		/// </summary>
		object CreateFeatureBindings(List<FC_FeatureBinding> bindings)
		{
			var featureBindings = new List<object>();

			foreach(var binding in bindings)
			{
				try
				{
					var role = FC.Roles[binding.Role];

					var role2 = CreateRole(role);
					var assoc = FC.FeatureAssociations[binding.Association];
					var roles = new List<object>();
					
					foreach(var roleCode in assoc.Roles)
					{
						var externalRole = FC.Roles[roleCode];
						var luaRole = CreateRole(externalRole);
						roles.Add(luaRole);
					}
					var superType = "";
					var subType = new List<string>();
					var lrs = GetLuaArray(roles);
					var thisAssoc = CreateFeatureAssociation(assoc, lrs, superType, subType);
					featureBindings.Add(thisAssoc);
				}
				catch (Exception ex)
				{
					new ExceptionHandler(ex);
				}
			}
			return GetLuaArray(featureBindings);				
		}

		/// <summary>
		/// Each listed value keeps its numeric code and its aliases, and the aliases are converted
		/// to a nested Lua string table.
		/// </summary>
		object CreateListValues(List<FC_ListedValue> values)
		{
			List<object> list = new List<object>();
			foreach(var value in values)
			{
				var result = CreateListedValue(value.Label, value.Definition, value.Code, value.Remarks, value.Alias);
				list.Add(result);
			}
			return GetLuaArray(list);
		}

		/// <summary>
		/// Escapes a value so it can be placed inside a single-quoted lua string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		static string EscapeLuaString(string value)
		{
			// A null string becomes an empty Lua string.
			if (value == null)
			{
				return string.Empty;
			}
			// Backslashes are escaped first, so the backslashes added for quotes and line breaks
			// are not doubled; for example, it's becomes it\'s. Line breaks are escaped because a
			// quoted Lua string cannot hold a raw newline.
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// Adds Table to lua memory.
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		object GetLuaArray(List<string> ids)
		{
			// Builds Lua source text and runs it, then reads back the global myLuaArray. For
			// example, ["a","b"] gives myLuaArray = {'a', 'b' }, and an empty list gives
			// myLuaArray = {}.
			string list = string.Empty;
			string fullname = ids.FirstOrDefault();
			if (fullname != null)
			{
				list = "'" + EscapeLuaString(fullname) + "'";
			}
			for (int i = 1; i < ids.Count; i++)
			{
				list += ", " + "'" + EscapeLuaString(ids[i]) + "' ";
			}
			list = "myLuaArray = {" + list + "}";
			DoLuaString(list);
			return GetLuaObject("myLuaArray");
		}
		object GetLuaArray(List<int> numbers)
		{
			var first = numbers.FirstOrDefault();
			string list = string.Format("{0}",first);
			for (int i = 1; i < numbers.Count; i++)
			{
				// For example, [1,2,3] produces the text {1, 2 , 3 }; the extra spaces do not
				// matter to Lua.
				list += string.Format(", {0} ", numbers[i]);
			}
			list = "myLuaArray = {" + list + "}";
			DoLuaString(list);
			return GetLuaObject("myLuaArray");
		}
		object GetLuaArray(List<object> items)
		{
			// The list is indexed from 0, and the items are stored in Lua's 1-based slots. For
			// example, three items give count 2, so the loop runs i = 0..2 and fills
			// myArray[1..3]. An empty list gives count -1, the loop does not run, and the table is
			// empty.
			var count = items.Count - 1;
			//
			// Create a lua function to build table.
			//
			StringBuilder createArray = new StringBuilder();
			// CreateArray is redefined as a global on every call because the upper bound is baked
			// into its source.
			createArray.Append(@"function CreateArray(list) ");
			createArray.Append(@"myArray = {} ");
			createArray.Append(string.Format(@"for i = 0, {0} do ", count));
			createArray.Append(@"myArray[i+1] = list[i] ");
			createArray.Append(@"end ");
			createArray.Append(@"return myArray ");
			createArray.Append(@"end ");
			var res = createArray.ToString();
			//
			// Create result.  lua array-table using the function.
			//
			lua.DoString(res);
			// The new table is returned to the caller, so a later call that rebinds the global
			// myArray does not replace this one.
			return GetFunction("CreateArray").Call(new object[] { items })[0];
		}

		object GetLuaArray(object[] items)
		{
			var count = items.Length - 1;
			//
			// Create a lua function to build table.
			//
			StringBuilder createArray = new StringBuilder();
			createArray.Append(@"function CreateArray(list) ");
			createArray.Append(@"myArray = {} ");
			createArray.Append(string.Format(@"for i = 0, {0} do ", count));
			createArray.Append(@"myArray[i+1] = list[i] ");
			createArray.Append(@"end ");
			createArray.Append(@"return myArray  ");
			createArray.Append(@"end ");
			//
			// Create result.  lua array-table using the function.
			//
			lua.DoString(createArray.ToString());
			// The array is copied into a List, so the generated function indexes the same kind of
			// object as in the List<object> overload.
			return GetFunction("CreateArray").Call(new object[] { items.ToList() })[0];
		}
		LuaFunction GetFunction(string functionName)
		{
			// Looks up a global Lua function by name; each wrapper above calls it every time
			// rather than caching the function.
			return lua.GetFunction(functionName);
		}

		/// <summary>
		/// Pass in a string that contains lua-code.  Will be executed by Lua environment.
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public object DoLuaString(string code)
		{
			try
			{
				// Returns the chunk's return values; any failure is sent to ExceptionHandler, and
				// the method then returns null.
				return lua.DoString(code);
			}
			catch(Exception ex)
			{
				new ExceptionHandler(ex);
			}
			return null;

		}

		/// <summary>
		/// Pass in a string with a lua object to retrieve (table or object).
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public object GetLuaObject(string code)
		{
			// Reads a value from the wrapped Lua state by the given name.
			return lua[code];
		}
		public static void HostDebuggerEntry(string debugAction, string mess = "", object depth = null)
		{
			string note = debugAction + "  " + mess;
			// Only the "trace" action is logged; any other action is ignored.
			if (debugAction == "trace")
			{
				//
				// trace using lua debug version.
				//
				DrasavoLogger.LogInformation(note);
			}
		}
		public void HostDebuggerWatch(object arg)
		{
			// Values that are not Lua tables are ignored.
			if (arg is LuaTable luaTable)
			{
				Print(luaTable);
			}
		}
		void Print(LuaTable luaTable)
		{
			foreach (var key in luaTable.Keys)
			{
				// Nested tables are printed recursively, with a heading line for their key; all
				// other values are printed as key = value using ToString.
				if(luaTable[key] is LuaTable t)
				{
					System.Diagnostics.Trace.TraceInformation(string.Format("print item {0}", key));
					Print(t);
				}
				else
				{
					string value = luaTable[key].ToString();
					System.Diagnostics.Trace.TraceInformation(string.Format("{0}  =  {1} " , key , value));
				}
			}
		}



	}
}

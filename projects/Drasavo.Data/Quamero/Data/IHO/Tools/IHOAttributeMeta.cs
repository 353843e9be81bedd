/*
 * Maps each IHOAttribute to the .NET type its string value is meant to decode into, and maps
 * attribute names back to IHOAttribute values. The types table comes from a fixed initializer, and
 * the static constructor then builds fromStringMap from the enum's own member names, so both
 * tables are filled before any member runs. MetaType answers type queries and falls back to string
 * for attributes missing from the table. The GetEnumAttribute overloads of IHOObject call it to
 * check that the requested enum, or the element type for list attributes, matches before any
 * parsing. TryParse turns a name back into an attribute.
 */
using Quamero.Data.IHO.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quamero.Data.IHO.Tools
{
	/// <summary>
	/// All state is static and filled once; the members shown only read it afterwards. MetaType is
	/// an extension method, so callers can also write key.MetaType().
	/// </summary>
	public static class IHOAttributeMeta
	{
		/// <summary>
		/// Value type per attribute. An array type such as CATLIT[] marks a list attribute whose
		/// stored string holds several codes, which IHOObject.GetStringAttributeList splits on
		/// commas and slashes. A plain enum type such as CATZOC marks a single coded value. string,
		/// int, double, DateTime and PeriodicInterval are returned as listed. The collection
		/// initializer calls Add, so listing one attribute twice throws during type initialization,
		/// and every later use of the class then fails with TypeInitializationException.
		/// </summary>
		static Dictionary<IHOAttribute, Type> types = new Dictionary<IHOAttribute, Type>()
		{
			//	special attributes
			{ IHOAttribute.AGENCY, typeof(string) },
			{ IHOAttribute.BCNSHP, typeof(BCNSHP) },
			{ IHOAttribute.BUISHP, typeof(BUISHP) },
			{ IHOAttribute.BOYSHP, typeof(BOYSHP) },
			{ IHOAttribute.BURDEP, typeof(double) },
			{ IHOAttribute.CALSGN, typeof(string) },
			{ IHOAttribute.CATAIR, typeof(CATAIR[]) },
			{ IHOAttribute.CATACH, typeof(CATACH[]) },
			{ IHOAttribute.CATBRG, typeof(CATBRG[]) },
			{ IHOAttribute.CATBUA, typeof(CATBUA) },
			{ IHOAttribute.CATCBL, typeof(CATCBL) },
			{ IHOAttribute.CATCAN, typeof(CATCAN) },
			{ IHOAttribute.CATCAM, typeof(CATCAM) },
			{ IHOAttribute.CATCHP, typeof(CATCHP) },
			{ IHOAttribute.CATCOA, typeof(CATCOA) },
			{ IHOAttribute.CATCTR, typeof(CATCTR) },
			{ IHOAttribute.CATCON, typeof(CATCON) },
			{ IHOAttribute.CATCOV, typeof(CATCOV) },
			{ IHOAttribute.CATCRN, typeof(CATCRN) },
			{ IHOAttribute.CATDAM, typeof(CATDAM) },
			{ IHOAttribute.CATDIS, typeof(CATDIS) },
			{ IHOAttribute.CATDOC, typeof(CATDOC) },
			{ IHOAttribute.CATDPG, typeof(CATDPG[]) },
			{ IHOAttribute.CATFNC, typeof(CATFNC) },
			{ IHOAttribute.CATFRY, typeof(CATFRY) },
			{ IHOAttribute.CATFIF, typeof(CATFIF) },
			{ IHOAttribute.CATFOG, typeof(CATFOG) },
			{ IHOAttribute.CATFOR, typeof(CATFOR) },
			{ IHOAttribute.CATGAT, typeof(CATGAT) },
			{ IHOAttribute.CATHAF, typeof(CATHAF[]) },
			{ IHOAttribute.CATHLK, typeof(CATHLK[]) },
			{ IHOAttribute.CATICE, typeof(CATICE) },
			{ IHOAttribute.CATINB, typeof(CATINB) },
			{ IHOAttribute.CATLND, typeof(CATLND[]) },
			{ IHOAttribute.CATLMK, typeof(CATLMK[]) },
			{ IHOAttribute.CATLAM, typeof(CATLAM) },
			{ IHOAttribute.CATLIT, typeof(CATLIT[]) },
			{ IHOAttribute.CATMFA, typeof(CATMFA) },
			{ IHOAttribute.CATMPA, typeof(CATMPA[]) },
			{ IHOAttribute.CATMOR, typeof(CATMOR) },
			{ IHOAttribute.CATNAV, typeof(CATNAV) },
			{ IHOAttribute.CATOBS, typeof(CATOBS) },
			{ IHOAttribute.CATOFP, typeof(CATOFP[]) },
			{ IHOAttribute.CATOLB, typeof(CATOLB) },
			{ IHOAttribute.CATPLE, typeof(CATPLE) },
			{ IHOAttribute.CATPIL, typeof(CATPIL) },
			{ IHOAttribute.CATPIP, typeof(CATPIP[]) },
			{ IHOAttribute.CATPRA, typeof(CATPRA) },
			{ IHOAttribute.CATPYL, typeof(CATPYL) },
			{ IHOAttribute.CATQUA, typeof(CATQUA) },
			{ IHOAttribute.CATRAS, typeof(CATRAS) },
			{ IHOAttribute.CATRTB, typeof(CATRTB) },
			{ IHOAttribute.CATROS, typeof(CATROS[]) },
			{ IHOAttribute.CATTRK, typeof(CATTRK) },
			{ IHOAttribute.CATRSC, typeof(CATRSC[]) },
			{ IHOAttribute.CATREA, typeof(CATREA[]) },
			{ IHOAttribute.CATROD, typeof(CATROD) },
			{ IHOAttribute.CATRUN, typeof(CATRUN) },
			{ IHOAttribute.CATSEA, typeof(CATSEA) },
			{ IHOAttribute.CATSLC, typeof(CATSLC) },
			{ IHOAttribute.CATSIT, typeof(CATSIT[]) },
			{ IHOAttribute.CATSIW, typeof(CATSIW[]) },
			{ IHOAttribute.CATSIL, typeof(CATSIL) },
			{ IHOAttribute.CATSLO, typeof(CATSLO) },
			{ IHOAttribute.CATSCF, typeof(CATSCF[]) },
			{ IHOAttribute.CATSPM, typeof(CATSPM[]) },
			{ IHOAttribute.CAT_TS, typeof(CAT_TS) },
			{ IHOAttribute.CATTSS, typeof(CATTSS) },
			{ IHOAttribute.CATVEG, typeof(CATVEG[]) },
			{ IHOAttribute.CATWAT, typeof(CATWAT) },
			{ IHOAttribute.CATWED, typeof(CATWED) },
			{ IHOAttribute.CATWRK, typeof(CATWRK) },
			{ IHOAttribute.CATZOC, typeof(CATZOC) },
			{ IHOAttribute._SPACE, typeof(_SPACE) },
			{ IHOAttribute._CHARS, typeof(string) },
			{ IHOAttribute.COLOUR, typeof(COLOUR[]) },
			{ IHOAttribute.COLPAT, typeof(COLPAT[]) },
			{ IHOAttribute.COMCHA, typeof(string) },
			{ IHOAttribute._CSIZE, typeof(double) },
			{ IHOAttribute.CPDATE, typeof(string) },
			{ IHOAttribute.CSCALE, typeof(int) },
			{ IHOAttribute.CONDTN, typeof(CONDTN) },
			{ IHOAttribute.CONRAD, typeof(CONRAD) },
			{ IHOAttribute.CONVIS, typeof(CONVIS) },
			{ IHOAttribute.CURVEL, typeof(double) },
			{ IHOAttribute.DATEND, typeof(DateTime) },
			{ IHOAttribute.DATSTA, typeof(DateTime) },
			{ IHOAttribute.DRVAL1, typeof(double) },
			{ IHOAttribute.DRVAL2, typeof(double) },
			{ IHOAttribute.DUNITS, typeof(DUNITS) },
			{ IHOAttribute.ELEVAT, typeof(double) },
			{ IHOAttribute.ESTRNG, typeof(double) },
			{ IHOAttribute.EXCLIT, typeof(EXCLIT) },
			{ IHOAttribute.EXPSOU, typeof(EXPSOU) },
			{ IHOAttribute.FUNCTN, typeof(FUNCTN[]) },
			{ IHOAttribute.HEIGHT, typeof(double) },
			{ IHOAttribute.HUNITS, typeof(HUNITS) },
			{ IHOAttribute.HORACC, typeof(double) },
			{ IHOAttribute.HORCLR, typeof(double) },
			{ IHOAttribute.HORLEN, typeof(double) },
			{ IHOAttribute.HORWID, typeof(double) },
			{ IHOAttribute.ICEFAC, typeof(double) },
			{ IHOAttribute.INFORM, typeof(string) },
			{ IHOAttribute.JRSDTN, typeof(JRSDTN) },
			{ IHOAttribute._JUSTH, typeof(_JUSTH) },
			{ IHOAttribute._JUSTV, typeof(_JUSTV) },
			{ IHOAttribute.LIFCAP, typeof(double) },
			{ IHOAttribute.LITCHR, typeof(LITCHR) },
			{ IHOAttribute.LITVIS, typeof(LITVIS[]) },
			{ IHOAttribute.MARSYS, typeof(MARSYS) },
			{ IHOAttribute.MLTYLT, typeof(int) },
			{ IHOAttribute.NATION, typeof(string) },
			{ IHOAttribute.NATCON, typeof(NATCON[]) },
			{ IHOAttribute.NATSUR, typeof(NATSUR[]) },
			{ IHOAttribute.NATQUA, typeof(NATQUA[]) },
			{ IHOAttribute.NMDATE, typeof(DateTime) },
			{ IHOAttribute.OBJNAM, typeof(string) },
			{ IHOAttribute.ORIENT, typeof(double) },
			{ IHOAttribute.PEREND, typeof(PeriodicInterval) },
			{ IHOAttribute.PERSTA, typeof(PeriodicInterval) },
			{ IHOAttribute.PICREP, typeof(string) },
			{ IHOAttribute.PILDST, typeof(string) },
			{ IHOAttribute.PUNITS, typeof(PUNITS) },
			{ IHOAttribute.CLSDEF, typeof(string) },
			{ IHOAttribute.CLSNAM, typeof(string) },
			{ IHOAttribute.SYMINS, typeof(string) },
			{ IHOAttribute.PRCTRY, typeof(string) },
			{ IHOAttribute.PRODCT, typeof(PRODCT[]) },
			{ IHOAttribute.PUBREF, typeof(string) },
			{ IHOAttribute.QUASOU, typeof(QUASOU[]) },
			{ IHOAttribute.RADWAL, typeof(string) },
			{ IHOAttribute.RADIUS, typeof(double) },
			{ IHOAttribute.RECDAT, typeof(DateTime) },
			{ IHOAttribute.RECIND, typeof(string) },
			{ IHOAttribute.RYRMGV, typeof(int) },
			{ IHOAttribute.RESTRN, typeof(RESTRN[]) },
			{ IHOAttribute.SCAMAX, typeof(int) },
			{ IHOAttribute.SCAMIN, typeof(int) },
			{ IHOAttribute.SCVAL1, typeof(int) },
			{ IHOAttribute.SCVAL2, typeof(int) },
			{ IHOAttribute.SECTR1, typeof(double) },
			{ IHOAttribute.SECTR2, typeof(double) },
			{ IHOAttribute.SHIPAM, typeof(string) },
			{ IHOAttribute.SIGFRQ, typeof(int) },
			{ IHOAttribute.SIGGEN, typeof(SIGGEN) },
			{ IHOAttribute.SIGGRP, typeof(string) },
			{ IHOAttribute.SIGPER, typeof(double) },
			{ IHOAttribute.SIGSEQ, typeof(string) },
			{ IHOAttribute.SOUACC, typeof(double) },
			{ IHOAttribute.SDISMX, typeof(int) },
			{ IHOAttribute.SDISMN, typeof(int) },
			{ IHOAttribute.SORDAT, typeof(DateTime) },
			{ IHOAttribute.SORIND, typeof(string) },
			{ IHOAttribute.STATUS, typeof(STATUS[]) },
			{ IHOAttribute.SURATH, typeof(string) },
			{ IHOAttribute.SUREND, typeof(DateTime) },
			{ IHOAttribute.SURSTA, typeof(DateTime) },
			{ IHOAttribute.SURTYP, typeof(SURTYP[]) },
			{ IHOAttribute._SCALE, typeof(double) },
			{ IHOAttribute._SCODE, typeof(string) },
			{ IHOAttribute.TECSOU, typeof(TECSOU[]) },
			{ IHOAttribute._TXSTR, typeof(string) },
			{ IHOAttribute.TXTDSC, typeof(string) },
			{ IHOAttribute.TS_TSP, typeof(string) },
			{ IHOAttribute.TS_TSV, typeof(string) },
			{ IHOAttribute.T_ACWL, typeof(T_ACWL) },
			{ IHOAttribute.T_HWLW, typeof(string) },
			{ IHOAttribute.T_MTOD, typeof(T_MTOD) },
			{ IHOAttribute.T_THDF, typeof(string) },
			{ IHOAttribute.T_TSVL, typeof(string) },
			{ IHOAttribute.T_VAHC, typeof(string) },
			{ IHOAttribute.T_TINT, typeof(int) },
			{ IHOAttribute.TIMEND, typeof(DateTime) },
			{ IHOAttribute.TIMSTA, typeof(DateTime) },
			{ IHOAttribute._TINTS, typeof(_TINTS) },
			{ IHOAttribute.TOPSHP, typeof(TOPSHP) },
			{ IHOAttribute.TRAFIC, typeof(TRAFIC) },
			{ IHOAttribute.VALACM, typeof(double) },
			{ IHOAttribute.VALDCO, typeof(double) },
			{ IHOAttribute.VALLMA, typeof(double) },
			{ IHOAttribute.VALMAG, typeof(double) },
			{ IHOAttribute.VALMXR, typeof(double) },
			{ IHOAttribute.VALNMR, typeof(double) },
			{ IHOAttribute.VALSOU, typeof(double) },
			{ IHOAttribute.VERACC, typeof(double) },
			{ IHOAttribute.VERCLR, typeof(double) },
			{ IHOAttribute.VERCCL, typeof(double) },
			{ IHOAttribute.VERCOP, typeof(double) },
			{ IHOAttribute.VERCSA, typeof(double) },
			{ IHOAttribute.VERDAT, typeof(VERDAT) },
			{ IHOAttribute.VERLEN, typeof(double) },
			{ IHOAttribute.WATLEV, typeof(WATLEV) },
			//	ENC application only attributes
			{ IHOAttribute.NINFOM, typeof(string) },
			{ IHOAttribute.NOBJNM, typeof(string) },
			{ IHOAttribute.NPLDST, typeof(string) },
			{ IHOAttribute._NTXST, typeof(string) },
			{ IHOAttribute.NTXTDS, typeof(string) },
			{ IHOAttribute.HORDAT, typeof(HORDAT) },
			{ IHOAttribute.POSACC, typeof(double) },
			{ IHOAttribute.QUAPOS, typeof(QUAPOS) },
			//	PresentationLibrary attributes
			{ IHOAttribute.catclr, typeof(catclr) },
			{ IHOAttribute.catcur, typeof(catcur) },
			{ IHOAttribute.catnot, typeof(catnot) },
			{ IHOAttribute.catpst, typeof(catpst) },
			{ IHOAttribute.curstr, typeof(double) },
			{ IHOAttribute.inptid, typeof(string) },
			{ IHOAttribute.loctim, typeof(DateTime) },
			{ IHOAttribute.legchr, typeof(legchr) },
			{ IHOAttribute.pfmeth, typeof(pfmeth) },
			{ IHOAttribute.plnspd, typeof(double) },
			{ IHOAttribute.plndat, typeof(string) },
			{ IHOAttribute.rudang, typeof(int) },
			{ IHOAttribute.select, typeof(select) },
			{ IHOAttribute.shpbrd, typeof(double) },
			{ IHOAttribute.shplen, typeof(double) },
			{ IHOAttribute.headng, typeof(double) },
			{ IHOAttribute.transf, typeof(transf) },
			{ IHOAttribute.trnrad, typeof(double) },
			{ IHOAttribute.usrmrk, typeof(string) },
			//	VesselAttributes
			{ IHOAttribute.cogcrs, typeof(double) },
			{ IHOAttribute.ctwcrs, typeof(int) },
			{ IHOAttribute.cursty, typeof(cursty) },
			{ IHOAttribute.sogspd, typeof(double) },
			{ IHOAttribute.stwspd, typeof(double) },
			{ IHOAttribute.vecper, typeof(int) },
			{ IHOAttribute.vecmrk, typeof(vecmrk) },
			{ IHOAttribute.vecstb, typeof(vecstb) },
			{ IHOAttribute.vesrce, typeof(vesrce) },
			{ IHOAttribute.vestat, typeof(vestat) },
			{ IHOAttribute.encaff, typeof(string) }
		};

		/// <summary>
		/// Mapping from string to  IHOAttribute
		/// </summary>
		static Dictionary<string, IHOAttribute> fromStringMap;

		/// <summary>
		/// Runs once before the class is first used, and after the field initializers, so types is
		/// already filled when this body starts.
		/// </summary>
		static IHOAttributeMeta()
		{
			// Matches an underscore only at the very start of a name and keeps inner underscores.
			// For example, _SPACE becomes $SPACE, while CAT_TS and T_ACWL stay unchanged.
			var leadingUnderscore = new Regex("^_");
			// Assigned here rather than at its declaration, because each key depends on the regex
			// rewrite done in the loop below.
			fromStringMap = new Dictionary<string, IHOAttribute>();
			// Enum.GetValues yields every declared IHOAttribute value, including those missing
			// from types, so such a member can still be parsed even though MetaType reports string
			// for it.
			foreach (IHOAttribute attr in Enum.GetValues(typeof(IHOAttribute)))
			{
				// Uses indexer assignment, so a repeated name overwrites the earlier entry instead
				// of throwing. Keys go through the default case-sensitive string comparer, so a
				// lower-case name such as catclr matches only when written in lower case.
				fromStringMap[leadingUnderscore.Replace(attr.ToString(), "$")] = attr;
			}
		}

		/// <summary>
		/// Looks up a name in fromStringMap. Underscore names must be passed in their dollar form:
		/// $SPACE resolves to IHOAttribute._SPACE, while _SPACE returns false. The ref parameter
		/// goes to TryGetValue as an out argument, so on a miss it is overwritten with
		/// default(IHOAttribute) and the caller's earlier value is lost.
		/// </summary>
		public static bool TryParse(string input, ref IHOAttribute value)
		{
			return fromStringMap.TryGetValue(input, out value);
		}

		/// <summary>
		/// Meta information about the type of an attribute that is a string describing a value.
		/// </summary>
		/// <param name="attribute"></param>
		/// <returns></returns>
		public static Type MetaType(this IHOAttribute attribute)
		{
			// An attribute missing from types is treated as free text, so this method never throws
			// and never returns null for any IHOAttribute value.
			if (!types.TryGetValue(attribute, out var result))
			{
				// With this fallback, IHOObject.GetEnumAttribute throws FormatException for an
				// unlisted attribute whenever TEnum is an enum type, because typeof(string) is
				// neither that enum nor an array.
				return typeof(string);
			}
			// For example, CATLIT gives CATLIT[], so the array and HashSet overloads of
			// GetEnumAttribute accept it and the single-value overload throws; CATZOC gives
			// CATZOC, which works the other way round.
			return result;
		}
	}
}

using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    ///     This Enum contains all used, and set attributes of IHO S-57 Standard
    /// </summary>
    public enum IHOAttribute
    {
        /// <summary>
        ///     I Used when an attribute is not present.
        /// </summary>
        META_NULL,
        /// <summary>
        ///     S57 Attribute Code: AGENCY
        /// </summary>
        [EnumDisplayString(DisplayString = "Agency responsible for production")]
        AGENCY,
        /// <summary>
        ///     S57 Attribute Code: BCNSHP
        /// </summary>
        [EnumDisplayString(DisplayString = "Beacon shape")]
        BCNSHP,
        /// <summary>
        ///     S57 Attribute Code: BUISHP
        /// </summary>
        [EnumDisplayString(DisplayString = "Building shape")]
        BUISHP,
        /// <summary>
        ///     S57 Attribute Code: BOYSHP
        /// </summary>
        [EnumDisplayString(DisplayString = "Buoy shape")]
        BOYSHP,
        /// <summary>
        ///     S57 Attribute Code: BURDEP
        /// </summary>
        [EnumDisplayString(DisplayString = "Buried depth")]
        BURDEP,
        /// <summary>
        ///     S57 Attribute Code: CALSGN
        /// </summary>
        [EnumDisplayString(DisplayString = "Call sign")]
        CALSGN,
        /// <summary>
        ///     S57 Attribute Code: CATAIR
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of airport/airfield")]
        CATAIR,
        /// <summary>
        ///     S57 Attribute Code: CATACH
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of anchorage")]
        CATACH,
        /// <summary>
        ///     S57 Attribute Code: CATBRG
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of bridge")]
        CATBRG,
        /// <summary>
        ///     S57 Attribute Code: CATBUA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of built-up area")]
        CATBUA,
        /// <summary>
        ///     S57 Attribute Code: CATCBL
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of cable")]
        CATCBL,
        /// <summary>
        ///     S57 Attribute Code: CATCAN
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of canal")]
        CATCAN,
        /// <summary>
        ///     S57 Attribute Code: CATCAM
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of cardinal mark")]
        CATCAM,
        /// <summary>
        ///     S57 Attribute Code: CATCHP
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of checkpoint")]
        CATCHP,
        /// <summary>
        ///     S57 Attribute Code: CATCOA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of coastline")]
        CATCOA,
        /// <summary>
        ///     S57 Attribute Code: CATCTR
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of control point")]
        CATCTR,
        /// <summary>
        ///     S57 Attribute Code: CATCON
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of conveyer")]
        CATCON,
        /// <summary>
        ///     S57 Attribute Code: CATCOV
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of coverage")]
        CATCOV,
        /// <summary>
        ///     S57 Attribute Code: CATCRN
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of crane")]
        CATCRN,
        /// <summary>
        ///     S57 Attribute Code: CATDAM
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of dam")]
        CATDAM,
        /// <summary>
        ///     S57 Attribute Code: CATDIS
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of distance mark")]
        CATDIS,
        /// <summary>
        ///     S57 Attribute Code: CATDOC
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of dock")]
        CATDOC,
        /// <summary>
        ///     S57 Attribute Code: CATDPG
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of dumping ground")]
        CATDPG,
        /// <summary>
        ///     S57 Attribute Code: CATFNC
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of fenceline")]
        CATFNC,
        /// <summary>
        ///     S57 Attribute Code: CATFRY
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of ferry")]
        CATFRY,
        /// <summary>
        ///     S57 Attribute Code: CATFIF
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of fishing facility")]
        CATFIF,
        /// <summary>
        ///     S57 Attribute Code: CATFOG
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of fog signal")]
        CATFOG,
        /// <summary>
        ///     S57 Attribute Code: CATFOR
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of fortified structure")]
        CATFOR,
        /// <summary>
        ///     S57 Attribute Code: CATGAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of gate")]
        CATGAT,
        /// <summary>
        ///     S57 Attribute Code: CATHAF
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of harbour facility")]
        CATHAF,
        /// <summary>
        ///     S57 Attribute Code: CATHLK
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of hulk")]
        CATHLK,
        /// <summary>
        ///     S57 Attribute Code: CATICE
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of ice")]
        CATICE,
        /// <summary>
        ///     S57 Attribute Code: CATINB
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of installation buoy")]
        CATINB,
        /// <summary>
        ///     S57 Attribute Code: CATLND
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of land region")]
        CATLND,
        /// <summary>
        ///     S57 Attribute Code: CATLMK
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of landmark")]
        CATLMK,
        /// <summary>
        ///     S57 Attribute Code: CATLAM
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of lateral mark")]
        CATLAM,
        /// <summary>
        ///     S57 Attribute Code: CATLIT
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of light")]
        CATLIT,
        /// <summary>
        ///     S57 Attribute Code: CATMFA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of marine farm/culture")]
        CATMFA,
        /// <summary>
        ///     S57 Attribute Code: CATMPA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of military practice area")]
        CATMPA,
        /// <summary>
        ///     S57 Attribute Code: CATMOR
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of mooring/warping facility")]
        CATMOR,
        /// <summary>
        ///     S57 Attribute Code: CATNAV
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of navigation line")]
        CATNAV,
        /// <summary>
        ///     S57 Attribute Code: CATOBS
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of obstruction")]
        CATOBS,
        /// <summary>
        ///     S57 Attribute Code: CATOFP
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of offshore platform")]
        CATOFP,
        /// <summary>
        ///     S57 Attribute Code: CATOLB
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of oil barrier")]
        CATOLB,
        /// <summary>
        ///     S57 Attribute Code: CATPLE
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of pile")]
        CATPLE,
        /// <summary>
        ///     S57 Attribute Code: CATPIL
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of pilot boarding place")]
        CATPIL,
        /// <summary>
        ///     S57 Attribute Code: CATPIP
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of pipeline/pipe")]
        CATPIP,
        /// <summary>
        ///     S57 Attribute Code: CATPRA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of production area")]
        CATPRA,
        /// <summary>
        ///     S57 Attribute Code: CATPYL
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of pylon")]
        CATPYL,
        /// <summary>
        ///     S57 Attribute Code: CATQUA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of quality of data")]
        CATQUA,
        /// <summary>
        ///     S57 Attribute Code: CATRAS
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of radar station")]
        CATRAS,
        /// <summary>
        ///     S57 Attribute Code: CATRTB
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of radar transponder beacon")]
        CATRTB,
        /// <summary>
        ///     S57 Attribute Code: CATROS
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of radio station")]
        CATROS,
        /// <summary>
        ///     S57 Attribute Code: CATTRK
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of recommended track")]
        CATTRK,
        /// <summary>
        ///     S57 Attribute Code: CATRSC
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of rescue station")]
        CATRSC,
        /// <summary>
        ///     S57 Attribute Code: CATREA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of restricted area")]
        CATREA,
        /// <summary>
        ///     S57 Attribute Code: CATROD
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of road")]
        CATROD,
        /// <summary>
        ///     S57 Attribute Code: CATRUN
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of runway")]
        CATRUN,
        /// <summary>
        ///     S57 Attribute Code: CATSEA
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of sea area")]
        CATSEA,
        /// <summary>
        ///     S57 Attribute Code: CATSLC
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of shoreline construction")]
        CATSLC,
        /// <summary>
        ///     S57 Attribute Code: CATSIT
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of signal station, traffic")]
        CATSIT,
        /// <summary>
        ///     S57 Attribute Code: CATSIW
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of signal station, warning")]
        CATSIW,
        /// <summary>
        ///     S57 Attribute Code: CATSIL
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of silo/tank")]
        CATSIL,
        /// <summary>
        ///     S57 Attribute Code: CATSLO
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of slope")]
        CATSLO,
        /// <summary>
        ///     S57 Attribute Code: CATSCF
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of small craft facility")]
        CATSCF,
        /// <summary>
        ///     S57 Attribute Code: CATSPM
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of special purpose mark")]
        CATSPM,
        /// <summary>
        ///     S57 Attribute Code: CAT_TS
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of Tidal Stream")]
        CAT_TS = 188,
        /// <summary>
        ///     S57 Attribute Code: CATTSS
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of Traffic Separation Scheme")]
        CATTSS = 67,
        /// <summary>
        ///     S57 Attribute Code: CATVEG
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of vegetation")]
        CATVEG,
        /// <summary>
        ///     S57 Attribute Code: CATWAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of water turbulence")]
        CATWAT,
        /// <summary>
        ///     S57 Attribute Code: CATWED
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of weed/kelp")]
        CATWED,
        /// <summary>
        ///     S57 Attribute Code: CATWRK
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of wreck")]
        CATWRK,
        /// <summary>
        ///     S57 Attribute Code: CATZOC
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of zone of confidence in data")]
        CATZOC,
        /// <summary>
        ///     S57 Attribute Code: _SPACE
        /// </summary>
        [EnumDisplayString(DisplayString = "Character spacing")]
        _SPACE,
        /// <summary>
        ///     S57 Attribute Code: _CHARS
        /// </summary>
        [EnumDisplayString(DisplayString = "Character specification")]
        _CHARS,
        /// <summary>
        ///     S57 Attribute Code: COLOUR
        /// </summary>
        [EnumDisplayString(DisplayString = "Colour")]
        COLOUR,
        /// <summary>
        ///     S57 Attribute Code: COLPAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Colour pattern")]
        COLPAT,
        /// <summary>
        ///     S57 Attribute Code: COMCHA
        /// </summary>
        [EnumDisplayString(DisplayString = "Communication channel")]
        COMCHA,
        /// <summary>
        ///     S57 Attribute Code: _CSIZE
        /// </summary>
        [EnumDisplayString(DisplayString = "Compass size")]
        _CSIZE,
        /// <summary>
        ///     S57 Attribute Code: CPDATE
        /// </summary>
        [EnumDisplayString(DisplayString = "Compilation date")]
        CPDATE,
        /// <summary>
        ///     S57 Attribute Code: CSCALE
        /// </summary>
        [EnumDisplayString(DisplayString = "Compilation scale")]
        CSCALE,
        /// <summary>
        ///     S57 Attribute Code: CONDTN
        /// </summary>
        [EnumDisplayString(DisplayString = "Condition")]
        CONDTN,
        /// <summary>
        ///     S57 Attribute Code: CONRAD
        /// </summary>
        [EnumDisplayString(DisplayString = "Conspicuous, radar")]
        CONRAD,
        /// <summary>
        ///     S57 Attribute Code: CONVIS
        /// </summary>
        [EnumDisplayString(DisplayString = "Conspicuous, visually")]
        CONVIS,
        /// <summary>
        ///     S57 Attribute Code: CURVEL
        /// </summary>
        [EnumDisplayString(DisplayString = "Current velocity")]
        CURVEL,
        /// <summary>
        ///     S57 Attribute Code: DATEND
        /// </summary>
        [EnumDisplayString(DisplayString = "Date end")]
        DATEND,
        /// <summary>
        ///     S57 Attribute Code: DATSTA
        /// </summary>
        [EnumDisplayString(DisplayString = "Date start")]
        DATSTA,
        /// <summary>
        ///     S57 Attribute Code: DRVAL1
        /// </summary>
        [EnumDisplayString(DisplayString = "Depth range value 1")]
        DRVAL1,
        /// <summary>
        ///     S57 Attribute Code: DRVAL2
        /// </summary>
        [EnumDisplayString(DisplayString = "Depth range value 2")]
        DRVAL2,
        /// <summary>
        ///     S57 Attribute Code: DUNITS
        /// </summary>
        [EnumDisplayString(DisplayString = "Depth units")]
        DUNITS,
        /// <summary>
        ///     S57 Attribute Code: ELEVAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Elevation")]
        ELEVAT,
        /// <summary>
        ///     S57 Attribute Code: ESTRNG
        /// </summary>
        [EnumDisplayString(DisplayString = "Estimated range of transmission")]
        ESTRNG,
        /// <summary>
        ///     S57 Attribute Code: EXCLIT
        /// </summary>
        [EnumDisplayString(DisplayString = "Exhibition condition of light")]
        EXCLIT,
        /// <summary>
        ///     S57 Attribute Code: EXPSOU
        /// </summary>
        [EnumDisplayString(DisplayString = "Exposition of sounding")]
        EXPSOU,
        /// <summary>
        ///     S57 Attribute Code: FUNCTN
        /// </summary>
        [EnumDisplayString(DisplayString = "Function")]
        FUNCTN,
        /// <summary>
        ///     S57 Attribute Code: HEIGHT
        /// </summary>
        [EnumDisplayString(DisplayString = "Height")]
        HEIGHT,
        /// <summary>
        ///     S57 Attribute Code: HUNITS
        /// </summary>
        [EnumDisplayString(DisplayString = "Height/length units")]
        HUNITS,
        /// <summary>
        ///     S57 Attribute Code: HORACC
        /// </summary>
        [EnumDisplayString(DisplayString = "Horizontal accuracy")]
        HORACC,
        /// <summary>
        ///     S57 Attribute Code: HORCLR
        /// </summary>
        [EnumDisplayString(DisplayString = "Horizontal clearance")]
        HORCLR,
        /// <summary>
        ///     S57 Attribute Code: HORLEN
        /// </summary>
        [EnumDisplayString(DisplayString = "Horizontal length")]
        HORLEN,
        /// <summary>
        ///     S57 Attribute Code: HORWID
        /// </summary>
        [EnumDisplayString(DisplayString = "Horizontal width")]
        HORWID,
        /// <summary>
        ///     S57 Attribute Code: ICEFAC
        /// </summary>
        [EnumDisplayString(DisplayString = "Ice factor")]
        ICEFAC,
        /// <summary>
        ///     S57 Attribute Code: INFORM
        /// </summary>
        [EnumDisplayString(DisplayString = "Information")]
        INFORM,
        /// <summary>
        ///     S57 Attribute Code: JRSDTN
        /// </summary>
        [EnumDisplayString(DisplayString = "Jurisdiction")]
        JRSDTN,
        /// <summary>
        ///     S57 Attribute Code: _JUSTH
        /// </summary>
        [EnumDisplayString(DisplayString = "Justification - horizontal")]
        _JUSTH,
        /// <summary>
        ///     S57 Attribute Code: _JUSTV
        /// </summary>
        [EnumDisplayString(DisplayString = "Justification - vertical")]
        _JUSTV,
        /// <summary>
        ///     S57 Attribute Code: LIFCAP
        /// </summary>
        [EnumDisplayString(DisplayString = "Lifting capacity")]
        LIFCAP,
        /// <summary>
        ///     S57 Attribute Code: LITCHR
        /// </summary>
        [EnumDisplayString(DisplayString = "Light characteristic")]
        LITCHR,
        /// <summary>
        ///     S57 Attribute Code: LITVIS
        /// </summary>
        [EnumDisplayString(DisplayString = "Light visibility")]
        LITVIS,
        /// <summary>
        ///     S57 Attribute Code: MARSYS
        /// </summary>
        [EnumDisplayString(DisplayString = "Marks navigational - System of")]
        MARSYS,
        /// <summary>
        ///     S57 Attribute Code: MLTYLT
        /// </summary>
        [EnumDisplayString(DisplayString = "Multiplicity of lights")]
        MLTYLT,
        /// <summary>
        ///     S57 Attribute Code: NATION
        /// </summary>
        [EnumDisplayString(DisplayString = "Nationality")]
        NATION,
        /// <summary>
        ///     S57 Attribute Code: NATCON
        /// </summary>
        [EnumDisplayString(DisplayString = "Nature of construction")]
        NATCON,
        /// <summary>
        ///     S57 Attribute Code: NATSUR
        /// </summary>
        [EnumDisplayString(DisplayString = "Nature of surface")]
        NATSUR,
        /// <summary>
        ///     S57 Attribute Code: NATQUA
        /// </summary>
        [EnumDisplayString(DisplayString = "Nature of surface - qualifying terms")]
        NATQUA,
        /// <summary>
        ///     S57 Attribute Code: NMDATE
        /// </summary>
        [EnumDisplayString(DisplayString = "Notice to Mariners data")]
        NMDATE,
        /// <summary>
        ///     S57 Attribute Code: OBJNAM
        /// </summary>
        [EnumDisplayString(DisplayString = "Object name")]
        OBJNAM,
        /// <summary>
        ///     S57 Attribute Code: ORIENT
        /// </summary>
        [EnumDisplayString(DisplayString = "Orientation")]
        ORIENT,
        /// <summary>
        ///     S57 Attribute Code: PEREND
        /// </summary>
        [EnumDisplayString(DisplayString = "Periodic date end")]
        PEREND,
        /// <summary>
        ///     S57 Attribute Code: PERSTA
        /// </summary>
        [EnumDisplayString(DisplayString = "Periodic date start")]
        PERSTA,
        /// <summary>
        ///     S57 Attribute Code: PICREP
        /// </summary>
        [EnumDisplayString(DisplayString = "Pictorial representation")]
        PICREP,
        /// <summary>
        ///     S57 Attribute Code: PILDST
        /// </summary>
        [EnumDisplayString(DisplayString = "Pilot district")]
        PILDST,
        /// <summary>
        ///     S57 Attribute Code: PUNITS
        /// </summary>
        [EnumDisplayString(DisplayString = "Positional accuracy units")]
        PUNITS = 189,
        /// <summary>
        ///     S57 Attribute Code: PRCTRY
        /// </summary>
        [EnumDisplayString(DisplayString = "Producing country")]
        PRCTRY = 122,
        /// <summary>
        ///     S57 Attribute Code: PRODCT
        /// </summary>
        [EnumDisplayString(DisplayString = "Product")]
        PRODCT,
        /// <summary>
        ///     S57 Attribute Code: PUBREF
        /// </summary>
        [EnumDisplayString(DisplayString = "Publication reference")]
        PUBREF,
        /// <summary>
        ///     S57 Attribute Code: QUASOU
        /// </summary>
        [EnumDisplayString(DisplayString = "Quality of sounding measurement")]
        QUASOU,
        /// <summary>
        ///     S57 Attribute Code: RADWAL
        /// </summary>
        [EnumDisplayString(DisplayString = "Radar wave length")]
        RADWAL,
        /// <summary>
        ///     S57 Attribute Code: RADIUS
        /// </summary>
        [EnumDisplayString(DisplayString = "Radius")]
        RADIUS,
        /// <summary>
        ///     S57 Attribute Code: RECDAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Recording date")]
        RECDAT,
        /// <summary>
        ///     S57 Attribute Code: RECIND
        /// </summary>
        [EnumDisplayString(DisplayString = "Recording indication")]
        RECIND,
        /// <summary>
        ///     S57 Attribute Code: RYRMGV
        /// </summary>
        [EnumDisplayString(DisplayString = "Reference year for magnetic variation")]
        RYRMGV,
        /// <summary>
        ///     S57 Attribute Code: RESTRN
        /// </summary>
        [EnumDisplayString(DisplayString = "Restriction")]
        RESTRN,
        /// <summary>
        ///     S57 Attribute Code: SCAMAX
        /// </summary>
        [EnumDisplayString(DisplayString = "Scale maximum")]
        SCAMAX,
        /// <summary>
        ///     S57 Attribute Code: SCAMIN
        /// </summary>
        [EnumDisplayString(DisplayString = "Scale minimum")]
        SCAMIN,
        /// <summary>
        ///     S57 Attribute Code: SCVAL1
        /// </summary>
        [EnumDisplayString(DisplayString = "Scale value one")]
        SCVAL1,
        /// <summary>
        ///     S57 Attribute Code: SCVAL2
        /// </summary>
        [EnumDisplayString(DisplayString = "Scale value two")]
        SCVAL2,
        /// <summary>
        ///     S57 Attribute Code: SECTR1
        /// </summary>
        [EnumDisplayString(DisplayString = "Sector limit one")]
        SECTR1,
        /// <summary>
        ///     S57 Attribute Code: SECTR2
        /// </summary>
        [EnumDisplayString(DisplayString = "Sector limit two")]
        SECTR2,
        /// <summary>
        ///     S57 Attribute Code: SHIPAM
        /// </summary>
        [EnumDisplayString(DisplayString = "Shift parameters")]
        SHIPAM,
        /// <summary>
        ///     S57 Attribute Code: SIGFRQ
        /// </summary>
        [EnumDisplayString(DisplayString = "Signal frequency")]
        SIGFRQ,
        /// <summary>
        ///     S57 Attribute Code: SIGGEN
        /// </summary>
        [EnumDisplayString(DisplayString = "Signal generation")]
        SIGGEN,
        /// <summary>
        ///     S57 Attribute Code: SIGGRP
        /// </summary>
        [EnumDisplayString(DisplayString = "Signal group")]
        SIGGRP,
        /// <summary>
        ///     S57 Attribute Code: SIGPER
        /// </summary>
        [EnumDisplayString(DisplayString = "Signal period")]
        SIGPER,
        /// <summary>
        ///     S57 Attribute Code: SIGSEQ
        /// </summary>
        [EnumDisplayString(DisplayString = "Signal sequence")]
        SIGSEQ,
        /// <summary>
        ///     S57 Attribute Code: SOUACC
        /// </summary>
        [EnumDisplayString(DisplayString = "Sounding accuracy")]
        SOUACC,
        /// <summary>
        ///     S57 Attribute Code: SDISMX
        /// </summary>
        [EnumDisplayString(DisplayString = "Sounding distance - maximum")]
        SDISMX,
        /// <summary>
        ///     S57 Attribute Code: SDISMN
        /// </summary>
        [EnumDisplayString(DisplayString = "Sounding distance - minimum")]
        SDISMN,
        /// <summary>
        ///     S57 Attribute Code: SORDAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Source date")]
        SORDAT,
        /// <summary>
        ///     S57 Attribute Code: SORIND
        /// </summary>
        [EnumDisplayString(DisplayString = "Source indication")]
        SORIND,
        /// <summary>
        ///     S57 Attribute Code: STATUS
        /// </summary>
        [EnumDisplayString(DisplayString = "Status")]
        STATUS,
        /// <summary>
        ///     S57 Attribute Code: SURATH
        /// </summary>
        [EnumDisplayString(DisplayString = "Survey authority")]
        SURATH,
        /// <summary>
        ///     S57 Attribute Code: SUREND
        /// </summary>
        [EnumDisplayString(DisplayString = "Survey date - end")]
        SUREND,
        /// <summary>
        ///     S57 Attribute Code: SURSTA
        /// </summary>
        [EnumDisplayString(DisplayString = "Survey date - start")]
        SURSTA,
        /// <summary>
        ///     S57 Attribute Code: SURTYP
        /// </summary>
        [EnumDisplayString(DisplayString = "Survey type")]
        SURTYP,
        /// <summary>
        ///     S57 Attribute Code: _SCALE
        /// </summary>
        [EnumDisplayString(DisplayString = "Symbol scaling factor")]
        _SCALE,
        /// <summary>
        ///     S57 Attribute Code: _SCODE
        /// </summary>
        [EnumDisplayString(DisplayString = "Symbolization code")]
        _SCODE,
        /// <summary>
        ///     S57 Attribute Code: TECSOU
        /// </summary>
        [EnumDisplayString(DisplayString = "Technique of sounding measurement")]
        TECSOU,
        /// <summary>
        ///     S57 Attribute Code: _TXSTR
        /// </summary>
        [EnumDisplayString(DisplayString = "Text string")]
        _TXSTR,
        /// <summary>
        ///     S57 Attribute Code: TXTDSC
        /// </summary>
        [EnumDisplayString(DisplayString = "Textual description")]
        TXTDSC,
        /// <summary>
        ///     S57 Attribute Code: TS_TSP
        /// </summary>
        [EnumDisplayString(DisplayString = "Tidal stream - panel values")]
        TS_TSP,
        /// <summary>
        ///     S57 Attribute Code: TS_TSV
        /// </summary>
        [EnumDisplayString(DisplayString = "Tidal stream - time series values")]
        TS_TSV,
        /// <summary>
        ///     S57 Attribute Code: T_ACWL
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - accuracy of water level")]
        T_ACWL,
        /// <summary>
        ///     S57 Attribute Code: T_HWLW
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - high and low water values")]
        T_HWLW,
        /// <summary>
        ///     S57 Attribute Code: T_MTOD
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - method of tidal prediction")]
        T_MTOD,
        /// <summary>
        ///     S57 Attribute Code: T_THDF
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - time and height differences")]
        T_THDF,
        /// <summary>
        ///     S57 Attribute Code: T_TSVL
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - time series values")]
        T_TSVL = 166,
        /// <summary>
        ///     S57 Attribute Code: T_VAHC
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - value of harmonic constituents")]
        T_VAHC,
        /// <summary>
        ///     S57 Attribute Code: T_TINT
        /// </summary>
        [EnumDisplayString(DisplayString = "Tide - time interval of values")]
        T_TINT = 165,
        /// <summary>
        ///     S57 Attribute Code: TIMEND
        /// </summary>
        [EnumDisplayString(DisplayString = "Time end")]
        TIMEND = 168,
        /// <summary>
        ///     S57 Attribute Code: TIMSTA
        /// </summary>
        [EnumDisplayString(DisplayString = "Time start")]
        TIMSTA,
        /// <summary>
        ///     S57 Attribute Code: _TINTS
        /// </summary>
        [EnumDisplayString(DisplayString = "Tint")]
        _TINTS,
        /// <summary>
        ///     S57 Attribute Code: TOPSHP
        /// </summary>
        [EnumDisplayString(DisplayString = "Topmark/daymark shape")]
        TOPSHP,
        /// <summary>
        ///     S57 Attribute Code: TRAFIC
        /// </summary>
        [EnumDisplayString(DisplayString = "Traffic flow")]
        TRAFIC,
        /// <summary>
        ///     S57 Attribute Code: VALACM
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of annual change in magnetic variation")]
        VALACM,
        /// <summary>
        ///     S57 Attribute Code: VALDCO
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of depth contour")]
        VALDCO,
        /// <summary>
        ///     S57 Attribute Code: VALLMA
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of local magnetic anomaly")]
        VALLMA,
        /// <summary>
        ///     S57 Attribute Code: VALMAG
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of magnetic variation")]
        VALMAG,
        /// <summary>
        ///     S57 Attribute Code: VALMXR
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of maximum range")]
        VALMXR,
        /// <summary>
        ///     S57 Attribute Code: VALNMR
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of nominal range")]
        VALNMR,
        /// <summary>
        ///     S57 Attribute Code: VALSOU
        /// </summary>
        [EnumDisplayString(DisplayString = "Value of sounding")]
        VALSOU,
        /// <summary>
        ///     S57 Attribute Code: VERACC
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical accuracy")]
        VERACC,
        /// <summary>
        ///     S57 Attribute Code: VERCLR
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical clearance")]
        VERCLR,
        /// <summary>
        ///     S57 Attribute Code: VERCCL
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical clearance, closed")]
        VERCCL,
        /// <summary>
        ///     S57 Attribute Code: VERCOP
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical clearance, open")]
        VERCOP,
        /// <summary>
        ///     S57 Attribute Code: VERCSA
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical clearance, safe")]
        VERCSA,
        /// <summary>
        ///     S57 Attribute Code: VERDAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical datum")]
        VERDAT,
        /// <summary>
        ///     S57 Attribute Code: VERLEN
        /// </summary>
        [EnumDisplayString(DisplayString = "Vertical length")]
        VERLEN,
        /// <summary>
        ///     S57 Attribute Code: WATLEV
        /// </summary>
        [EnumDisplayString(DisplayString = "Water level effect")]
        WATLEV,
        /// <summary>
        ///     S57 Attribute Code: CLSDEF
        /// </summary>
        [EnumDisplayString(DisplayString = "Object Class Definition (supplement 2)")]
        CLSDEF = 190,
        /// <summary>
        ///     S57 Attribute Code: CLSNAM
        /// </summary>
        [EnumDisplayString(DisplayString = "Object Class Name (supplement 2)")]
        CLSNAM = 191,
        /// <summary>
        ///     S57 Attribute Code: SYMINS
        /// </summary>
        [EnumDisplayString(DisplayString = "Symbol Instruction (supplement 2)")]
        SYMINS = 192,
        /// <summary>
        ///     S57 Attribute Code: NINFOM
        /// </summary>
        [EnumDisplayString(DisplayString = "Information in national language")]
        NINFOM = 300,
        /// <summary>
        ///     S57 Attribute Code: NOBJNM
        /// </summary>
        [EnumDisplayString(DisplayString = "Object name in national language")]
        NOBJNM,
        /// <summary>
        ///     S57 Attribute Code: NPLDST
        /// </summary>
        [EnumDisplayString(DisplayString = "Pilot district in national language")]
        NPLDST,
        /// <summary>
        ///     S57 Attribute Code:_NTXST
        /// </summary>
        [EnumDisplayString(DisplayString = "Text string in national language")]
        _NTXST,
        /// <summary>
        ///     S57 Attribute Code: NTXTDS
        /// </summary>
        [EnumDisplayString(DisplayString = "Textual description in national language")]
        NTXTDS,
        /// <summary>
        ///     S57 Attribute Code: HORDAT
        /// </summary>
        [EnumDisplayString(DisplayString = "Horizontal datum")]
        HORDAT = 400,
        /// <summary>
        ///     S57 Attribute Code: POSACC
        /// </summary>
        [EnumDisplayString(DisplayString = "Positional Accuracy")]
        POSACC,
        /// <summary>
        ///     S57 Attribute Code: QUAPOS
        /// </summary>
        [EnumDisplayString(DisplayString = "Quality of position")]
        QUAPOS,
        /// <summary>
        ///     S57 Attribute Code: INDHLT01
        /// </summary>
        [EnumDisplayString(DisplayString = "indication highlight for mariner's use ")]
        INDHLT01 = 594,
        /// <summary>
        ///     S57 Attribute Code: INDHLT02
        /// </summary>
        [EnumDisplayString(DisplayString = "indication highlight for mariner's use ")]
        INDHLT02 = 597,
        /// <summary>
        ///     S57 Attribute Code: catclr
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of clearing line")]
        catclr = 8194,
        /// <summary>
        ///     S57 Attribute Code: catcur
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of tidal current")]
        catcur,
        /// <summary>
        ///     S57 Attribute Code: catnot
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of mariners' note")]
        catnot,
        /// <summary>
        ///     S57 Attribute Code: catpst
        /// </summary>
        [EnumDisplayString(DisplayString = "Category of past track")]
        catpst,
        /// <summary>
        ///     S57 Attribute Code: curstr
        /// </summary>
        [EnumDisplayString(DisplayString = "Current strength")]
        curstr = 8199,
        /// <summary>
        ///     S57 Attribute Code: inptid
        /// </summary>
        [EnumDisplayString(DisplayString = "Input identifier")]
        inptid = 8201,
        /// <summary>
        ///     S57 Attribute Code: loctim
        /// </summary>
        [EnumDisplayString(DisplayString = "Local time")]
        loctim = 8202,
        /// <summary>
        ///     S57 Attribute Code: legchr
        /// </summary>
        [EnumDisplayString(DisplayString = "Leg characteristic")]
        legchr = 8203,
        /// <summary>
        ///     S57 Attribute Code: pfmeth
        /// </summary>
        [EnumDisplayString(DisplayString = "Position finding method")]
        pfmeth = 8204,
        /// <summary>
        ///     S57 Attribute Code: plnspd
        /// </summary>
        [EnumDisplayString(DisplayString = "Planned speed to make good")]
        plnspd = 8205,
        /// <summary>
        ///     S57 Attribute Code: plndat
        /// </summary>
        [EnumDisplayString(DisplayString = "Planned date")]
        plndat,
        /// <summary>
        ///     S57 Attribute Code: rudang
        /// </summary>
        [EnumDisplayString(DisplayString = "Rudder angle")]
        rudang = 8207,
        /// <summary>
        ///     S57 Attribute Code: select
        /// </summary>
        [EnumDisplayString(DisplayString = "Selection")]
        select,
        /// <summary>
        ///     S57 Attribute Code: shpbrd
        /// </summary>
        [EnumDisplayString(DisplayString = "Ship's breadth (beam)")]
        shpbrd = 8209,
        /// <summary>
        ///     S57 Attribute Code: shplen
        /// </summary>
        [EnumDisplayString(DisplayString = "Ship's length over all")]
        shplen = 8210,
        /// <summary>
        ///     S57 Attribute Code: headng
        /// </summary>
        [EnumDisplayString(DisplayString = "Heading")]
        headng = 8211,
        /// <summary>
        ///     S57 Attribute Code: transf
        /// </summary>
        [EnumDisplayString(DisplayString = "Transfer status of position line")]
        transf = 8212,
        /// <summary>
        ///     S57 Attribute Code: trnrad
        /// </summary>
        [EnumDisplayString(DisplayString = "Turning radius")]
        trnrad = 8213,
        /// <summary>
        ///     S57 Attribute Code: usrmrk
        /// </summary>
        [EnumDisplayString(DisplayString = "Users' remark")]
        usrmrk = 8214,
        /// <summary>
        ///     S57 Attribute Code: cogcrs
        /// </summary>
        [EnumDisplayString(DisplayString = "Course over ground")]
        cogcrs = 8215,
        /// <summary>
        ///     S57 Attribute Code: ctwcrs
        /// </summary>
        [EnumDisplayString(DisplayString = "Course through water")]
        ctwcrs = 8216,
        /// <summary>
        ///     S57 Attribute Code: cursty
        /// </summary>
        [EnumDisplayString(DisplayString = "Cursor style")]
        cursty = 8217,
        /// <summary>
        ///     S57 Attribute Code: sogspd
        /// </summary>
        [EnumDisplayString(DisplayString = "Speed over ground")]
        sogspd = 8218,
        /// <summary>
        ///     S57 Attribute Code: stwspd
        /// </summary>
        [EnumDisplayString(DisplayString = "Speed through water")]
        stwspd = 8219,
        /// <summary>
        ///     S57 Attribute Code: vecper
        /// </summary>
        [EnumDisplayString(DisplayString = "Vector-length time-period")]
        vecper = 8220,
        /// <summary>
        ///     S57 Attribute Code: vecmrk
        /// </summary>
        [EnumDisplayString(DisplayString = "Vector time-mark interval")]
        vecmrk = 8221,
        /// <summary>
        ///     S57 Attribute Code: vecstb
        /// </summary>
        [EnumDisplayString(DisplayString = "Vector Stabilization")]
        vecstb = 8222,
        /// <summary>
        ///     S57 Attribute Code: vesrce
        /// </summary>
        [EnumDisplayString(DisplayString = "Vessel report source")]
        vesrce = 8223,
        /// <summary>
        ///     S57 Attribute Code: vestat
        /// </summary>
        [EnumDisplayString(DisplayString = "Vessel Status")]
        vestat = 8224,
        /// <summary>
        ///     S57 Attribute Code: encaff
        /// </summary>
        [EnumDisplayString(DisplayString = "ENC cells affected by AIO notice")] 
        encaff = 22284,
        // --- names used by the other parts (S-101 camelCase names, long S-57 names, overlay and
        // mariner attributes). Each has its own code from 30001 up: sharing an S-57 code would make
        // Enum.ToString give the new name for that code, and IHOAttributeMeta.TryParse (S-52 lookup
        // tables) would then lose the acronym.
        APPLIC = 30001,
        CATZOC_quality_of_bathymetric_data = 30002,
        CSIZE = 30003,
        CellName = 30004,
        ClassificationDefinition = 30005,
        ClassificationName = 30006,
        DATE_END = 30007,
        DATE_START = 30008,
        DataOrigin = 30009,
        DepthRangeMinimumValue = 30010,
        IDMAX = 30011,
        IDMIN = 30012,
        PictorialRepresentation = 30013,
        RESTRN_restriction = 30014,
        SCALE = 30015,
        TIME_END = 30016,
        TIME_START = 30017,
        alternateObjectName = 30018,
        attCATCOV = 30019,
        beaconShape = 30020,
        buildingShape = 30021,
        buoyShape = 30022,
        buriedDepth = 30023,
        callSign = 30024,
        categoryCardinalMark = 30025,
        categoryLateralMark = 30026,
        categoryOfAirportAirfield = 30027,
        categoryOfAnchorage = 30028,
        categoryOfBridge = 30029,
        categoryOfBuiltUpArea = 30030,
        categoryOfCable = 30031,
        categoryOfCanal = 30032,
        categoryOfCheckpoint = 30033,
        categoryOfCoastline = 30034,
        categoryOfControlPoint = 30035,
        categoryOfConveyor = 30036,
        categoryOfCrane = 30037,
        categoryOfDam = 30038,
        categoryOfDistanceMark = 30039,
        categoryOfDock = 30040,
        categoryOfDumpingGround = 30041,
        categoryOfFenceLine = 30042,
        categoryOfFerry = 30043,
        categoryOfFishingFacility = 30044,
        categoryOfFortifiedStructure = 30045,
        categoryOfGate = 30046,
        categoryOfHarbourFacility = 30047,
        categoryOfHulk = 30048,
        categoryOfIce = 30049,
        categoryOfInstallationBuoy = 30050,
        categoryOfLandRegion = 30051,
        categoryOfLandmark = 30052,
        categoryOfLight = 30053,
        categoryOfMarineFarm = 30054,
        categoryOfMilitaryPracticeArea = 30055,
        categoryOfMooringFacility = 30056,
        categoryOfNavigationLine = 30057,
        categoryOfObstruction = 30058,
        categoryOfOffshorePlatform = 30059,
        categoryOfOilBarrier = 30060,
        categoryOfPile = 30061,
        categoryOfPilotBoardingPlace = 30062,
        categoryOfPipeline = 30063,
        categoryOfProductionArea = 30064,
        categoryOfPylon = 30065,
        categoryOfRadarStation = 30066,
        categoryOfRadarTransponderBeacon = 30067,
        categoryOfRadioStation = 30068,
        categoryOfRecommendedTrack = 30069,
        categoryOfRescueStation = 30070,
        categoryOfRestrictedArea = 30071,
        categoryOfRoad = 30072,
        categoryOfRunway = 30073,
        categoryOfSeaArea = 30074,
        categoryOfShorelineConstruction = 30075,
        categoryOfSignalStationTraffic = 30076,
        categoryOfSignalStationWarning = 30077,
        categoryOfSilo = 30078,
        categoryOfSlope = 30079,
        categoryOfSmallCraftFacility = 30080,
        categoryOfSpecialPurposeMark = 30081,
        categoryOfTidalStream = 30082,
        categoryOfTrafficSeparationScheme = 30083,
        categoryOfVegetation = 30084,
        categoryOfWaterTurbulence = 30085,
        categoryOfWeedKelp = 30086,
        categoryOfWreck = 30087,
        colour = 30090,
        colourPattern = 30091,
        communicationChannel = 30092,
        condition = 30094,
        currentVelocity = 30095,
        dateEnd = 30096,
        dateStart = 30097,
        depthRangeMaximumValue = 30100,
        depthRangeMinimumValue = 30101,
        eAttributeValue = 30104,
        eDrafontAttribute = 30105,
        elevation = 30106,
        estimatedRangeOfTransmission = 30107,
        exhibitionConditionOfLight = 30108,
        expositionOfSounding = 30109,
        function = 30111,
        height = 30112,
        heightWidthLength = 30113,
        horizontalAccuracy = 30114,
        horizontalClearance = 30115,
        horizontalLength = 30116,
        horizontalWidth = 30117,
        iceFactor = 30118,
        information = 30119,
        informationFileName = 30120,
        jurisdiction = 30121,
        liftingCapacity = 30123,
        lightCharacteristics = 30124,
        lightVisibility = 30125,
        marksNavigationalSystem = 30126,
        multiplicityOfLights = 30127,
        nationality = 30128,
        natureOfConstruction = 30129,
        natureOfSurface = 30130,
        natureOfSurfaceQualifyingTerms = 30131,
        notToBeUsedFor = 30132,
        objectName = 30133,
        orientation = 30134,
        periodicDateEnd = 30135,
        periodicDateStart = 30136,
        pictorialRepresentation = 30137,
        pilotDistrict = 30138,
        product = 30139,
        provinceCode = 30140,
        qualityOfSoundingMeasurement = 30141,
        radarConspicuous = 30142,
        radarWaveLength = 30143,
        radius = 30144,
        recordingDate = 30145,
        recordingIndication = 30146,
        referenceYearForMagneticVariation = 30147,
        restriction = 30148,
        sAreamax = 30149,
        sScamin = 30150,
        sbScale = 30151,
        sectorLimitOne = 30152,
        sectorLimitTwo = 30153,
        signalFrequency = 30154,
        signalGeneration = 30155,
        signalGroup = 30156,
        signalPeriod = 30157,
        signalSequence = 30158,
        siteName = 30159,
        soundingAccuracy = 30160,
        sourceDate = 30161,
        sourceIndication = 30162,
        status = 30163,
        techniqueOfSoundingMeasurement = 30164,
        textualDescription = 30165,
        tidalStreamPanelValues = 30166,
        tidalStreamTimeSeriesValues = 30167,
        tideAccuracyOfWaterLevel = 30168,
        tideHighAndLowWaterValues = 30169,
        tideMethodOfTidalPrediction = 30170,
        tideTimeAndHeightDifferences = 30171,
        tideTimeInterval = 30172,
        tideTimeSeriesValues = 30173,
        tideValueOfHarmonicConstituents = 30174,
        timeEnd = 30175,
        timeStart = 30176,
        topmarkShape = 30177,
        trafficFlow = 30178,
        valueOfAnnualChangeInMagneticVariation = 30179,
        valueOfDepthContour = 30180,
        valueOfLocalMagneticAnomaly = 30181,
        valueOfMagneticVariation = 30182,
        valueOfMaximumRange = 30183,
        valueOfNominalRange = 30184,
        valueOfSounding = 30185,
        verticalAccuracy = 30186,
        verticalClearance = 30187,
        verticalClearanceClosed = 30188,
        verticalClearanceFixed = 30189,
        verticalClearanceOpen = 30190,
        verticalClearanceSafe = 30191,
        verticalDatum = 30192,
        verticalLength = 30193,
        verticalLengthSymbolUnderline = 30194,
        visuallyConspicuous = 30195,
        waterLevelEffect = 30196
    }
}

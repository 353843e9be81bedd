using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 SURTYP attribute.
    /// </summary>
    public enum SURTYP
    {
        /// <summary>
        /// Unknown value for the SURTYP field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Reconnaissance/sketch survey. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Reconnaissance/sketch survey")]
        ReconnaissanceSketchSurvey = 1,
        /// <summary>
        /// Controlled survey. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Controlled survey")]
        ControlledSurvey = 2,
        /// <summary>
        /// Unsurveyed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Unsurveyed")]
        Unsurveyed = 3,
        /// <summary>
        /// Examination survey. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Examination survey")]
        ExaminationSurvey = 4,
        /// <summary>
        /// Passage survey. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Passage survey")]
        PassageSurvey = 5,
        /// <summary>
        /// Remotely sensed. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Remotely sensed")]
        RemotelySensed = 6
    }
}

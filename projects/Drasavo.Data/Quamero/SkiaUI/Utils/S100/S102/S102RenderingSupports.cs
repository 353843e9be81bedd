/*
 * Defines the outcome states of an S-102 request and string tags for S-102 artefact kinds, such as
 * the contour tag given to S102ImageMeta.
 */
using SkiaSharp;
using System.Collections.Concurrent;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public enum RequestState
    {
        LOADED_FROM_CACHE,
        LOAD_FROM_DISK,
        SETTINGS_CHANGED,
        NOT_FOUND
    }

    public static class S102ArtefactType
    {
        public const string Base = "_base";
        public const string NoGo = "_nogo";
        public const string SafetyContour = "_safetycontour";
        public const string S102Contour = "_ctr";
    }
}

/*
 * Builds a set of chart line pens once, in the constructor, and exposes them by key through the
 * ResourceDictionary property. Initialise clears the dictionary, fills the numbered SOLD, DASH and
 * DOTT families and the flat pen through small helpers, then adds individually named pens. For the
 * numbered families the stroke width is not passed in. ENCPenWithThickness derives it from the
 * last character of the key, so the key text decides the width. The pen classes below add only
 * constructor settings on top of StandardPen: a derived width, butt caps with round joins, or a
 * fixed width of 0.3.
 */
using System;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// ENC的钢笔工厂: http://www.iho.int/iho_pubs/standard/S-52/TOC_2.2_12Feb2015.htm#_16_7_6__Line_Styles_and%20_Line_Types
    public class ENCPenFactory
    {
        // 属性
        public ResourceDictionary ResourceDictionary { get; private set; }

        // 构造函数
        public ENCPenFactory() {
            // 资源词典
            ResourceDictionary = new ResourceDictionary();
            // 初始化
            Initialise();
        }
        // 初始化
        private void Initialise() {
            // 清除原来字典
            ResourceDictionary.Clear();

            // 创建实线钢笔
            CreateSolidPens();
            // 创建虛线钢笔
            CreateDashPens();
            // 创建断点线钢笔 (一系列点)
            CreateDottPens();
            // 创建平实线线笔 (矩形线)
            CreateSolidFlatPens();

            // 用于标示深度的线
            String name = "ENC.pen.A_BOUNDARY-1";
            // Registered after the four family helpers have run. Its key ends in "1", so
            // ENCPenWithThickness gives this pen a width of 0.3, and it receives an empty dash
            // array.
            ResourceDictionary[name] = new ENCDashPen(name, new float[] { });
            
            // 障碍钢笔
            name = "ENC.pen.DASH-OBSTRN";
            // One local is reused for the four dash pens below. Each new instance replaces the
            // local, while the instance already stored stays in the dictionary under its own key.
            var standardDashPen = new ENCStandardDashPen(name, new float[] { 0, 2.7f });
            // Every ENCStandardDashPen starts at width 0.3 with butt caps and round joins. These
            // four pens therefore differ only by key and dash array.
            ResourceDictionary[name] = standardDashPen;

            // 危险钢笔
            name = "ENC.pen.DASH-DANGER";
            standardDashPen = new ENCStandardDashPen(name, new float[] { 0, 3.74f });
            ResourceDictionary[name] = standardDashPen;

            // 暗礁钢笔
            name = "ENC.pen.DASH-UWTROC";
            standardDashPen = new ENCStandardDashPen(name, new float[] { 0, 2.6f });
            ResourceDictionary[name] = standardDashPen;

            // 沉泊钢笔
            name = "ENC.pen.DASH-WRECK";
            standardDashPen = new ENCStandardDashPen(name, new float[] { 0, 3.3f });
            ResourceDictionary[name] = standardDashPen;

            // From here on, most pens are StandardPens whose width is set by an object
            // initializer. The initializer runs after the StandardPen constructor, so it replaces
            // any width that constructor chose.
            name = "ENC.pen.ADMARE01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.6 };

            name = "ENC.pen.ARCSLN01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.8 };

            name = "ENC.pen.CBLARE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.3 };

            name = "ENC.pen.CBLSUB06";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.3 };

            name = "ENC.pen.CHCRDEL1";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)8 };

            name = "ENC.pen.CHCRID01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.3 };

            name = "ENC.pen.CTNARE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6 };

            name = "ENC.pen.CTYARE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.8 };

            name = "ENC.pen.DWLDEF01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.2 };

            name = "ENC.pen.DWRTCL05";
            // DWRTCL05 to DWRTCL08 share 6.2, the same width as DWLDEF01 above. The RCRTCL and
            // RECTRC groups below also share one width per group.
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.2 };

            name = "ENC.pen.DWRTCL06";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.2 };

            name = "ENC.pen.DWRTCL07";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.2 };

            name = "ENC.pen.DWRTCL08";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.2 };

            name = "ENC.pen.DWRUTE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)4.5 };

            name = "ENC.pen.ENTRES51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.1 };

            name = "ENC.pen.ERBLNA01";
            // The initializer runs after the ENCStandardDashPen constructor, and here it sets the
            // same 0.3 width that constructor already chose.
            standardDashPen = new ENCStandardDashPen(name, new float[] { (float)33.33, 5 }) { StrokeWidth = (float)0.3 };
            ResourceDictionary[name] = standardDashPen;

            name = "ENC.pen.ESSARE01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.6 };

            name = "ENC.pen.FERYRT01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)1.8 };

            name = "ENC.pen.FSHFAC02";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)2 };

            name = "ENC.pen.FSHRES51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.24 };

            name = "ENC.pen.LOWACC01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)1.1 };

            name = "ENC.pen.MARSYS51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.3 };

            name = "ENC.pen.NEWOBJ01";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)4.3 };

            name = "ENC.pen.NONHODAT";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6.3 };

            name = "ENC.pen.PIPARE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)4.1 };

            name = "ENC.pen.PIPSOL05";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)4.1 };

            name = "ENC.pen.PIPSOL06";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)1.5 };

            name = "ENC.pen.PIPSOL06";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)1.5 };

            name = "ENC.pen.PLNRTE03";
            // Here the initializer overrides the constructor's 0.3 and leaves a width of 2.02.
            // PLNRTE04 below ends at 1.0 the same way.
            standardDashPen = new ENCStandardDashPen(name, new float[] { 0, (float)2.35 }) { StrokeWidth = (float)2.02 };
            ResourceDictionary[name] = standardDashPen;

            name = "ENC.pen.PLNRTE04";
            standardDashPen = new ENCStandardDashPen(name, new float[] { 0, (float)1.9 }) { StrokeWidth = (float)1.0 };
            ResourceDictionary[name] = standardDashPen;

            name = "ENC.pen.PRCARE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)6 };

            name = "ENC.pen.QUESMRK1";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)4.8 };

            name = "ENC.pen.RCRDEF11";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.4 };

            name = "ENC.pen.RCRTCL11";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.4 };

            name = "ENC.pen.RCRTCL12";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.4 };

            name = "ENC.pen.RCRTCL13";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.4 };

            name = "ENC.pen.RCRTCL14";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.4 };

            name = "ENC.pen.RECDEF02";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)4.8 };

            name = "ENC.pen.RECTRC09";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.4 };

            name = "ENC.pen.RECTRC10";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.4 };

            name = "ENC.pen.RECTRC11";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.4 };

            name = "ENC.pen.RECTRC12";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.4 };

            name = "ENC.pen.RESARE51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.1 };

            name = "ENC.pen.SCLBDY51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)5.2 };

            name = "ENC.pen.TIDINF51";
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)3.55 };

            name = "ENC.pen.SOLID-SECTORLIGHTS";
            // At 0.2, this is the thinnest explicit width set in Initialise. It is also the last
            // entry added.
            ResourceDictionary[name] = new StandardPen(name) { StrokeWidth = (float)0.2 };
        }

        // 创建实线笔
        private void CreateSolidPens() {
            // ENCSolidPen adds nothing to ENCPenWithThickness, so the digit suffix alone fixes
            // each width. SOLD-1 gets 0.3 and SOLD-8 gets 2.4, rising in steps of 0.3.
            CreateSolidPen("ENC.pen.SOLD-1");
            CreateSolidPen("ENC.pen.SOLD-2");
            CreateSolidPen("ENC.pen.SOLD-3");
            CreateSolidPen("ENC.pen.SOLD-4");
            CreateSolidPen("ENC.pen.SOLD-5");
            CreateSolidPen("ENC.pen.SOLD-6");
            CreateSolidPen("ENC.pen.SOLD-7");
            CreateSolidPen("ENC.pen.SOLD-8");
        }
        // 创建实线笔
        private void CreateSolidPen(string key) {
            // Creates one pen per key and returns nothing, unlike the dash and dot helpers, which
            // hand back the pen they created.
            ResourceDictionary[key] = new ENCSolidPen(key);
        }
        // 创建虚线笔
        private void CreateDashPens() {
            // In every pair the first value is 12 divided by the suffix number, and the second is
            // about half of it (DASH-3: 12/3 = 4, then 2). The pattern shrinks as the suffix, and
            // with it the derived width, grows.
            CreateDashPen("ENC.pen.DASH-1", new float[] { 12f, 6f });
            CreateDashPen("ENC.pen.DASH-2", new float[] { 6f, 3f });
            CreateDashPen("ENC.pen.DASH-3", new float[] { 4f, 2f });
            CreateDashPen("ENC.pen.DASH-4", new float[] { 3f, 1.5f });
            CreateDashPen("ENC.pen.DASH-5", new float[] { 2.4f, 1.2f });
            CreateDashPen("ENC.pen.DASH-6", new float[] { 2f, 1f });
            CreateDashPen("ENC.pen.DASH-7", new float[] { (float)1.71428, (float)0.87514 });
            CreateDashPen("ENC.pen.DASH-8", new float[] { 1.5F, 0.75F });
        }
        // 创建虚线笔
        private ENCDashPen CreateDashPen(string key, float[] dashes) {
            // The dashes array goes to the pen constructor as is. The created pen is both stored
            // under the key and returned, and the callers here do not use the return value.
            var result= new ENCDashPen(key, dashes);
            ResourceDictionary[key] = result;
            return result;
        }
        // 创建断点线笔
        private void CreateDottPens() {
            // Each pair is 2 and 4 divided by the suffix number (DOTT-4: 0.5 and 1). The second
            // value is therefore twice the first throughout, the reverse of the DASH ratio.
            CreateDottPen("ENC.pen.DOTT-1", new float[] { 2f, 4f });
            CreateDottPen("ENC.pen.DOTT-2", new float[] { 1f, 2f });
            CreateDottPen("ENC.pen.DOTT-3", new float[] { (float)0.666666, (float)1.33333 });
            CreateDottPen("ENC.pen.DOTT-4", new float[] { 0.5f, 1f });
            CreateDottPen("ENC.pen.DOTT-5", new float[] { 0.4f, 0.8f });
            CreateDottPen("ENC.pen.DOTT-6", new float[] { (float)0.33333, (float)0.66666 });
            CreateDottPen("ENC.pen.DOTT-7", new float[] { (float)0.28571, (float)0.57143 });
            CreateDottPen("ENC.pen.DOTT-8", new float[] { 0.25f, 0.5f });
        }
        // 创建断点线笔
        private ENCDottPen CreateDottPen(string key, float[] dashes) {
            // Mirrors CreateDashPen: it stores the pen under the key and returns that same
            // instance.
            var result= new ENCDottPen(key, dashes);
            ResourceDictionary[key] = result;
            return result;
        }

        // 创建平实线线笔 (矩形线)
        private void CreateSolidFlatPens() {
            // The key ends in "T", not a digit, so the thickness argument of 4 is the only width
            // this pen gets from the factory.
            CreateSolidFlatPen("ENC.pen.SOLD-4-FLAT", 4);
        }
        // 创建平实线线笔 (矩形线)
        private void CreateSolidFlatPen(string key, float thickness) {
            var pen = new ENCSolidFlatPen(key);
            // This must come after construction. ENCPenWithThickness leaves the width untouched
            // for a key such as SOLD-4-FLAT, and only this line sets it.
            pen.StrokeWidth = thickness;
            ResourceDictionary[key] = pen;
        }
    }

    /// -----------------------------------------------------------------------------------------------
    /// 具备厚度的钢笔
    public class ENCPenWithThickness : StandardPen
    {
        // 构造函数
        public ENCPenWithThickness(string key)
            : base(key)
        {
            // Only the final character is tested, and digits 1 to 8 map to 0.3 times the digit (a
            // key ending "5" gives 1.5). A key ending in anything else, including "0" from a "10"
            // suffix, matches no branch and keeps the width StandardPen gave it. Such pens need
            // StrokeWidth set afterwards, as CreateSolidFlatPen does.
            if (Key.EndsWith("1"))
                StrokeWidth = (float)0.3;
            else if (Key.EndsWith("2"))
                StrokeWidth = (float)0.6;
            else if (Key.EndsWith("3"))
                StrokeWidth = (float)0.9;
            else if (Key.EndsWith("4"))
                StrokeWidth = (float)1.2;
            else if (Key.EndsWith("5"))
                StrokeWidth = (float)1.5;
            else if (Key.EndsWith("6"))
                StrokeWidth = (float)1.8;
            else if (Key.EndsWith("7"))
                StrokeWidth = (float)2.1;
            else if (Key.EndsWith("8"))
                StrokeWidth = (float)2.4;
        }
    }

    /// 实线笔
    public class ENCSolidPen : ENCPenWithThickness
    {
        // 构造函数
        public ENCSolidPen(string key)
            : base(key)
        {
        }
    }
    /// 虛线笔
    public class ENCDashPen : ENCPenWithThickness
    {
        // 构造函数
        public ENCDashPen(string key, float[] dashes)
            : base(key)
        {
        }
    }
    /// 断线笔
    public class ENCDottPen : ENCPenWithThickness
    {
        // 构造函数
        public ENCDottPen(string key, float[] dashes)
            : base(key)
        {
        }
    }
    /// 平实线笔
    public class ENCSolidFlatPen : ENCPenWithThickness
    {
        // 构造函数
        public ENCSolidFlatPen(string key)
            : base(key)
        {
            // Butt caps end each stroke exactly at its endpoints with no added cap. This applies
            // on top of the width the base constructor derived from the key.
            StrokeCap = SkiaSharp.SKStrokeCap.Butt;
            // Round joins smooth the corners where consecutive segments of one path meet.
            StrokeJoin = SkiaSharp.SKStrokeJoin.Round;
        }
    }
    /// 边界线笔(以ENC边界为目的)
    public class ENCBoundaryPen : StandardPen
    {
        // 构造函数
        public ENCBoundaryPen(String key): base (key) {
        }
    }
    /// 标准虛线笔(S52 caps, joins was round 2012-07-07)
    public class ENCStandardDashPen : StandardPen
    {
        // 构造函数
        public ENCStandardDashPen(string key, float[] dashes): base(key) {
            // This width is fixed for every instance, regardless of key. Callers that need another
            // width set StrokeWidth in an object initializer, which runs after this constructor.
            StrokeWidth = (float)0.3;
            StrokeCap = SkiaSharp.SKStrokeCap.Butt;
            StrokeJoin = SkiaSharp.SKStrokeJoin.Round;
        }
    }
}

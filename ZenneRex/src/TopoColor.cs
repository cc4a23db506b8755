/*
 * Holds a drawing color in one of three modes: a palette index, by block or by layer. Setting
 * Color looks up the nearest palette index through the platform's EntityColor and switches to
 * index mode. Setting ColorIndex goes the other way and picks the mode from the value, and the
 * getter reports by block as 0 and by layer as 256.
 */
using System;

namespace ZenneRex
{
    using System.Drawing;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using Teigha.Colors;

    [Serializable]
    [TypeConverter( typeof(System.ComponentModel.ExpandableObjectConverter) )]
    public class TopoColor
    {
        public TopoColor()
        {
            // ColorIndex 0 is applied last, so a new color ends in by-block mode, with Color taken
            // from palette entry 0.
            Color      = Color.Black;
            ColorIndex = 0;
        }

        public TopoColor (TopoColor col)
        {
            ColorMethod = col.ColorMethod;
            ColorIndex  = col.ColorIndex;
            // The ColorIndex setter above re-derives the mode from the copied index and picks a
            // palette color. Writing _Color directly then restores the exact source color without
            // another lookup.
            _Color      = col.Color;
        }

        [Serializable]
        public enum ColorApplyMethod
        {
            [Description("По индексу")]
            ByAci,

            [Description("По блоку")]
            ByBlock,

            [Description("По слою")]
            ByLayer,
        }

        [XmlIgnore]
        [Category("Цвет")]
        [DisplayName("Цвет")]
        [TypeConverter(typeof(ColorConverter))]
        public Color Color
        {
            get => _Color;
            set
            {
                _ColorIndex = EntityColor.LookUpAci( value.R, value.G, value.B );
                _Color      = value;

                ColorMethod = ColorApplyMethod.ByAci;
            }
        }
        
        private int _ColorIndex ;
        private Color _Color;

        [Category("Цвет")]
        [DisplayName("Aci")]
        [Description("Индекс цвета платформы")]
        [ReadOnly(true)]
        public int ColorIndex 
        {        
            get
            {
                if (ColorMethod == ColorApplyMethod.ByBlock)
                    return 0;
                else if (ColorMethod == ColorApplyMethod.ByLayer)
                    return 256;
                else
                    return _ColorIndex;
            }

            set
            {
                ColorMethod = ColorApplyMethod.ByAci;

                // Values from 0 to 255 take that palette entry and anything else takes entry 255;
                // alpha is forced to 255 either way.
                if (value >= 0 && value < 256)
                {
                    Color paletteColor = Color.FromArgb( EntityColor.LookUpRgb( Convert.ToByte(value) ) );
                    Color = Color.FromArgb( 255, paletteColor );
                }
                else
                {
                    Color paletteColor = Color.FromArgb( EntityColor.LookUpRgb( 255 ) );
                    Color = Color.FromArgb( 255, paletteColor );
                }

                // Example: 256 gives the color of entry 255 and by-layer mode, so the getter
                // returns 256; -5 ends in by-block mode and reads back as 0.
                if (value <= 0)
                    ColorMethod = ColorApplyMethod.ByBlock;

                if (value >= 256)
                    ColorMethod = ColorApplyMethod.ByLayer;
            }
        }

        [Category("Цвет")]
        [DisplayName("Метод")]
        [Description("Какой цвет будет использоваться")]
        [TypeConverter( typeof(EnumTypeConverter) )]
        public ColorApplyMethod ColorMethod { get; set; }

        /// <summary>
        /// Index mode prints the RGB parts, e.g. [R=255, G=0, B=0]; the other two modes print the
        /// enum value through EnumTypeConverter.
        /// </summary>
        public override string ToString()
        {
            if ( ColorMethod != ColorApplyMethod.ByAci )
                return new EnumTypeConverter(typeof(ColorApplyMethod)).ConvertToString(ColorMethod);

            return $"[R={Color.R}, G={Color.G}, B={Color.B}]";
        }
    }
}

/*
 * Describes one parallel line: its offset from the axis, width, colour index and the ordered list
 * of components along it. LoadData parses one text line at a time and appends components in file
 * order. SaveData writes colour, offset and width only when non-zero, then each component's own
 * line. The copy constructor copies Color and every component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ComponentModel = System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Xml.Serialization;

namespace ZenneRex
{
    [Serializable]
    [ComponentModel.TypeConverter(typeof(ComponentModel.ExpandableObjectConverter))]
    [ComponentModel.DisplayName("параллельных линий")]
    public class TopoRuleOffsetDescription
    {
        public TopoRuleOffsetDescription()
        {
            Offset = 0;
            Width = 0;
            // Color is always created so that LoadData and SaveData can use ColorIndex without a
            // null check.
            Color = new TopoColor();
            Components = new List<OffsetComponent>();
        }

        public TopoRuleOffsetDescription(bool bCreateComponent)
        {
            Offset = 0;
            Width = 0;
            Color = new TopoColor();
            Components = new List<OffsetComponent>();
            if (bCreateComponent)
                Components.Add(new OffsetComponent());
        }

        public TopoRuleOffsetDescription(TopoRuleOffsetDescription source)
        {
            Offset = source.Offset;
            Width = source.Width;
            // The colour is copied through TopoColor's copy constructor instead of having the
            // reference assigned.
            Color = new TopoColor(source.Color);
            Components = new List<OffsetComponent>();
            foreach (var item in source.Components)
                Components.Add(new OffsetComponent(item));

        }
        [ComponentModel.Category("Описание линии")]
        [ComponentModel.DisplayName("  Смещение")]
        [ComponentModel.Description("Смещение линии от оси знаки. Для осевой - 0.")]
        [PropertyOrder(0)]
        public double Offset { get; set; }

        [ComponentModel.Category("Описание линии")]
        [ComponentModel.DisplayName("  Ширина")]
        [ComponentModel.Description("Ширина линии")]
        [PropertyOrder(1)]
        public double Width { get; set; }

        [ComponentModel.Category("Описание линии")]
        [ComponentModel.DisplayName(" Цвет")]
        [ComponentModel.Description("Цвет линии")]
        [PropertyOrder(2)]
        public TopoColor Color { get; set; }

        [XmlElement(ElementName = "Component")]
        [ComponentModel.Category("Описание линии")]
        [ComponentModel.DisplayName("Компоненты")]
        [ComponentModel.Description("Компоненты линии - значки, отрезки и промежутки между ними")]
        [PropertyOrder(3)]
        [ComponentModel.Editor(typeof(ComponentListEditor), typeof(UITypeEditor))]
        public List<OffsetComponent> Components { get; set; }

        public override string ToString()
        {
            // The "0.####" format keeps up to four decimals, so an offset of 1.23456 shows as
            // "Линия со смещением 1.2346" (the separator follows the current culture). An offset
            // of 0 gives the axial-line label.
            return Offset != 0 ? string.Format("Линия со смещением {0:0.####}", Offset) : "Осевая линия";
        }
        public void LoadData(string strData)
        {
            // Keys are case-insensitive prefixes, the first match returns, and lines with no known
            // key are ignored.
            var key = "color =";

            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                strData = strData.Remove(0, key.Length).Trim();
                Color.ColorIndex = Convert.ToInt32(strData);
                return;
            }

            key = "width =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                strData = strData.Remove(0, key.Length).Trim();
                Width = Convert.ToDouble(strData);
                return;
            }


            key = "offset =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                strData = strData.Remove(0, key.Length).Trim();
                Offset = Convert.ToDouble(strData);
                return;
            }

            key = "xline =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                OffsetComponentXLine offsetComponent = new OffsetComponentXLine();
                strData = strData.Remove(0, key.Length).Trim();
                // The Length setter turns a negative value into a gap, so "xline = -2" yields a
                // Space of length 2.
                offsetComponent.Length = Convert.ToDouble(strData);
                // In the initializer ComponentType runs first and creates a blank component, which
                // Component then replaces with the parsed one. The reverse order would discard the
                // parsed values.
                Components.Add(new OffsetComponent() { ComponentType = OffsetComponentType.XLine, Component = offsetComponent});
                return;
            }

            key = "line =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                OffsetComponentLine offsetComponent = new OffsetComponentLine();
                strData = strData.Remove(0, key.Length).Trim();
                offsetComponent.Length = Convert.ToDouble(strData);
                Components.Add(new OffsetComponent() { ComponentType = OffsetComponentType.Line, Component = offsetComponent }); 
                return;
            }

            key = "sign =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                OffsetComponentSign offsetComponent = new OffsetComponentSign();
                // The text after "sign =" is split on commas. The first part is the sign name and
                // the remaining parts are its parameters.
                var lstParams = strData.Remove(0, key.Length).Trim().Split(',').Select(x => x.Trim()).ToList();
                var strSign = lstParams[0].Trim();
                if (strSign.Contains(";")) //для совместимости со старыми файлами правил
                    strSign = strSign.Remove(strSign.IndexOf(';')).Trim();

                // An unknown name leaves Sign null, but the component is still added; it is then
                // skipped on saving.
                offsetComponent.SignName = strSign;

                lstParams.RemoveAt(0);
                if (lstParams.Count > 0)
                    offsetComponent.LoadData(lstParams.Select(x => x.Replace(" ", "")).ToList());
                Components.Add(new OffsetComponent() { ComponentType = OffsetComponentType.Sign, Component = offsetComponent });
                return;
            }
        }

        internal void SaveData(StreamWriter writer)
        {
            var clrIndex = Color.ColorIndex;
            // A colour index of 0 is treated as the default and is not written.
            if (clrIndex != 0)
                writer.WriteLine(string.Format("color = {0}", clrIndex));
            if (Offset != 0)
                writer.WriteLine(string.Format("offset = {0}", Offset));
            if (Width != 0)
                writer.WriteLine(string.Format("width = {0}", Width));

            foreach (var item in Components)
                if (!(item.Component is OffsetComponentSign sign) || sign.Sign != null) //не сохраняем непривязанные значки
                    item.Component.SaveData(writer);

        }
    }

}

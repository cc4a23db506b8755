/*
 * Holds a rule's graphic representation: an initial indent, a minimum distance to polyline
 * vertices, a width-request flag and the list of parallel lines. Text loading works one line at a
 * time. LoadData consumes its own keys, starts a new TopoRuleOffsetDescription at each
 * "LineOffset" header, and hands every other line to the last description. SaveData writes the
 * same format back and omits values equal to the constructor defaults (Indent 0, VertexBorderDist
 * 0.1, OffsetRequest false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentModel = System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Xml.Serialization;
namespace ZenneRex
{
    [Serializable]
    [ComponentModel.TypeConverter(typeof(ComponentModel.ExpandableObjectConverter))]
    [ComponentModel.DisplayName("графических представлений")]
    public class TopoRuleGraphView
    {
        public TopoRuleGraphView()
        {
            Indent = 0;
            // The 0.1 default must stay equal to the value SaveData compares against, or files
            // would gain or lose the "Vertex border" line.
            VertexBorderDist = 0.1;
            OffsetRequest = false;
            LinesOffset = new List<TopoRuleOffsetDescription>();
        }

        public TopoRuleGraphView(bool bCreateOffsets)
        {
            Indent = 0;
            VertexBorderDist = 0.1;
            OffsetRequest = false;
            LinesOffset = new List<TopoRuleOffsetDescription>();
            // The single description created here also receives one default component, a segment
            // of length 1.
            if (bCreateOffsets)
                LinesOffset.Add(new TopoRuleOffsetDescription(true));
        }

        public TopoRuleGraphView(TopoRuleGraphView source)
        {
            Indent = source.Indent;
            VertexBorderDist = source.VertexBorderDist;
            OffsetRequest = source.OffsetRequest;
            LinesOffset = new List<TopoRuleOffsetDescription>();
            // Each description is copied through its copy constructor, so the new view shares no
            // list or description with the source.
            foreach (var item in source.LinesOffset)
                LinesOffset.Add(new TopoRuleOffsetDescription(item));

        }
        /// <summary>
        /// Начальный отступ
        /// </summary>
        [ComponentModel.Category("Графическое представление")]
        [ComponentModel.DisplayName(" Начальный отступ")]
        [ComponentModel.Description("Если < 0 – промежуток, >0 – линия")]
        [PropertyOrder(0)]
        public double Indent { get; set; }

        /// <summary>
        /// Мин. расстояние от объекта до вершины (если это расстояние меньше указанного, объект переходит на следующий сегмент полилинии)
        /// </summary>
        [ComponentModel.Category("Графическое представление")]
        [ComponentModel.DisplayName(" Мин. расстояние до вершины")]
        [ComponentModel.Description("Мин. расстояние от объекта до вершины (если это расстояние меньше указанного, объект переходит на следующий сегмент полилинии)")]
        [PropertyOrder(1)]
        public double VertexBorderDist { get; set; }

        [ComponentModel.Category("Графическое представление")]
        [ComponentModel.DisplayName("Запрос ширины линий")]
        [ComponentModel.Description("Запрос ширины линий")]
        [PropertyOrder(2)]
        [ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        public bool OffsetRequest { get; set; }

        /// <summary>
        /// Derived from the list rather than stored, which is why LoadData ignores the saved "Count
        /// line" value.
        /// </summary>
        [ComponentModel.Category("Графическое представление")]
        [ComponentModel.DisplayName("Количество линий")]
        [ComponentModel.Description("Количество параллельных линий в представлении")]
        [PropertyOrder(3)]
        public int LineCount => LinesOffset.Count;

        /// <summary>
        /// Блок описания параллельных линий
        /// </summary>
        [ComponentModel.Category("Графическое представление")]
        [ComponentModel.DisplayName("Параллельные линии")]
        [ComponentModel.Description("Описания параллельных линий")]
        [PropertyOrder(4)]
        [ComponentModel.Editor(typeof(ComponentListEditor), typeof(UITypeEditor))]
        public List<TopoRuleOffsetDescription> LinesOffset { get; set; }
       
        public override string ToString()
        {
            return "Графическое представление";
        }

        public void LoadData(string strData)
        {
            var key = "Indent =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                strData = strData.Remove(0, key.Length).Trim();
                Indent = Convert.ToDouble(strData);
                return;
            }
            key = "Vertex border =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                strData = strData.Remove(0, key.Length).Trim();
                VertexBorderDist = Convert.ToDouble(strData);
                return;
            }
            key = "OffsetRequest";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                OffsetRequest = true;
                return;
            }
            key = "Count line =";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                // The count is skipped because it follows from the number of "LineOffset" blocks
                // read.
                return;
            }
            key = "LineOffset";
            if (strData.ToUpper().StartsWith(key.ToUpper()))
            {
                // Any line beginning with "LineOffset", for example "LineOffset2", opens a new
                // block; the number after it is not checked.
                LinesOffset.Add(new TopoRuleOffsetDescription());
                return;
            }
            // Lines that appear before any header go to an implicit first description instead of
            // being lost.
            if (LinesOffset.Count == 0)
                LinesOffset.Add(new TopoRuleOffsetDescription());

            // Lines that none of the keys recognise are passed on as well;
            // TopoRuleOffsetDescription.LoadData ignores those it does not know either.
            LinesOffset.Last().LoadData(strData);


        }

        internal void SaveData(StreamWriter writer)
        {
            // Numbers are written with the current culture, matching how LoadData parses them.
            if (Indent != 0)
                writer.WriteLine(string.Format("Indent = {0}", Indent));
            if (VertexBorderDist != 0.1)
                writer.WriteLine(string.Format("Vertex border = {0}", VertexBorderDist));
            if (OffsetRequest)
                writer.WriteLine("OffsetRequest");
            if (LineCount > 0)
                writer.WriteLine(string.Format("Count line = {0}", LineCount));

            // Blocks are numbered from 1 and preceded by a blank line. Two lines give "Count line
            // = 2", "", "LineOffset1", its data, "", "LineOffset2", its data.
            var i = 0;
            foreach (var item in LinesOffset)
            {
                i++;
                writer.WriteLine();
                writer.WriteLine(string.Format("LineOffset{0}", i));
                item.SaveData(writer);
            }



        }
    }



}

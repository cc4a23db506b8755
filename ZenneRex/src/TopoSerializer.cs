/*
 * Reads and writes sign and rule lists. The abstract bases fix a format tag and the code page 1251
 * text encoding. The Topoplan pair parses and writes line-based "[Sign]" and "[Rule]" blocks, with
 * ";;" lines carrying descriptions. TopoXmlSerializer stores both lists together as one XML
 * document. The sign reader picks a SignComponent subclass for each component line by its text
 * prefix, using a map built once by reflection. The rule reader hands each line to the most
 * recently opened TopoRuleGraphView. The Topoplan loaders return whatever was completed before a
 * read error, and their Save methods return false on errors while writing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace ZenneRex
{
    public abstract class TopoSerializer
    {
        public enum TopoSignFileFormat
        {
            Topoplan = 0,
            XML = 1
        }

        /// <summary>
        /// Marks a description line. The rule reader tests it before skipping other ";" lines, so a
        /// ";;" description is not lost.
        /// </summary>
        protected string strCommentPrefix = @";;";

        protected TopoSerializer() { }

        public abstract TopoSignFileFormat TopoSignSerializerFormat { get; }

        protected Encoding FileEncoding
        {
            // Windows code page 1251 is used for both reading and writing, so text files must be
            // in that encoding.
            get { return Encoding.GetEncoding(1251); }
        }

    }

    public abstract class TopoSignSerializer : TopoSerializer
    {
        protected TopoSignSerializer() : base() { }

        public abstract List<TopoSign> Load(string strFilename);

        public abstract bool Save(string strFilename, List<TopoSign> values);
    }

    public abstract class TopoRuleSerializer : TopoSerializer
    {
        protected TopoRuleSerializer() : base() { }

        public abstract List<TopoRule> Load(string strFilename);

        public abstract bool Save(string strFilename, List<TopoRule> values);
    }

    public class TopoSignSerializerTopoplan : TopoSignSerializer
    {
        public override TopoSignFileFormat TopoSignSerializerFormat
        {
            get { return TopoSignFileFormat.Topoplan; }
        }

        /// <summary>
        /// Shared by all instances and filled once. It maps each concrete SignComponent's Prefix to
        /// its type, and the first type found keeps a duplicate prefix.
        /// </summary>
        private static Dictionary<string, Type> mapPrefixType;

        public TopoSignSerializerTopoplan() : base()
        {
            InitTypeList();
        }

        /// <summary>
        /// One instance of each concrete SignComponent subclass is created to read its Prefix, so
        /// every such subclass needs a parameterless constructor.
        /// </summary>
        private void InitTypeList()
        {
            if (mapPrefixType != null)
                return;

            mapPrefixType = new Dictionary<string, Type>();

            var types =
                typeof(SignComponent).Assembly.GetTypes().Where(
                    t => t.IsSubclassOf(typeof(SignComponent)) && !t.IsAbstract).ToList();
            foreach (var type in types)
            {
                var instance = (SignComponent)Activator.CreateInstance(type);
                if (!mapPrefixType.ContainsKey(instance.Prefix))
                    mapPrefixType.Add(instance.Prefix, type);
            }
        }

        /// <summary>
        /// Reads "[Sign]" blocks. Each header closes the previous sign and starts a new one with
        /// CanGenerateNextName on, so every Name assignment passes through nextSignName. From
        /// ReloadData the current sign list is empty at that point, so names are kept as written.
        /// Lines before the first header are ignored.
        /// </summary>
        public override List<TopoSign> Load(string strFilename)
        {
            FileStream fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, FileEncoding);
            TopoSign sign = null;
            List<TopoSign> values = new List<TopoSign>();
            try
            {
                do
                {
                    // For an empty file, the first ReadLine gives null, Trim throws, and the catch
                    // returns an empty list. The EndOfStream test after each line keeps ReadLine
                    // from running past the end otherwise.
                    var str = sr.ReadLine().Trim();

                    // continue in a do-while jumps to the EndOfStream test.
                    if (string.IsNullOrEmpty(str)) continue;

                    if (str.ToUpper() == "[SIGN]")
                    {
                        if (sign != null)
                            values.Add(sign);
                        sign = new TopoSign(true);
                        continue;
                    }

                    if (sign == null)
                        continue;

                    // The match needs exactly one space on each side of "=". "Name = Tree ; a
                    // pine" splits at the first ";" into Name "Tree" and Description "a pine".
                    if (str.ToUpper().StartsWith("NAME = "))
                    {
                        var name = str.Remove(0, "NAME = ".Length).Trim();
                        if (!name.Contains(';'))
                        {
                            sign.Name = name;
                            continue;
                        }
                        var indexOfSep = name.IndexOf(';');
                        sign.Description = name.Remove(0, indexOfSep + 1).Trim();
                        sign.Name = name.Remove(indexOfSep).Trim();
                        continue;
                    }

                    // A ";;" line replaces any description taken from the Name line. The text
                    // after the prefix is not trimmed.
                    if (str.ToUpper().StartsWith(strCommentPrefix))
                    {
                        var description = str.Remove(0, strCommentPrefix.Length);
                        sign.Description = description;
                        continue;
                    }

                    // Setting BoundType replaces Bound with a fresh object of that kind before
                    // LoadData fills it, so the last bound line in a block wins.
                    if (str.ToUpper().StartsWith("BR"))
                    {
                        var strBoundData = str.Remove(0, 2);
                        sign.BoundType = TopoSingBoundType.Rectangle;
                        sign.Bound.LoadData(strBoundData);
                        continue;
                    }

                    if (str.ToUpper().StartsWith("BC"))
                    {
                        var strBoundData = str.Remove(0, 2);
                        sign.BoundType = TopoSingBoundType.Circle;
                        sign.Bound.LoadData(strBoundData);
                        continue;
                    }

                    if (str.ToUpper().StartsWith("BE"))
                    {
                        var strBoundData = str.Remove(0, 2);
                        sign.BoundType = TopoSingBoundType.Extended;
                        sign.Bound.LoadData(strBoundData);
                        continue;
                    }

                    // Text after the first ";" is a trailing comment and is dropped, and only tabs
                    // are trimmed here. "<data> ; note" keeps "<data> ", and LoadComponent trims
                    // the spaces.
                    if (str.Contains(';'))
                    {
                        str = str.Substring(0, str.IndexOf(';'));
                    }
                    str = str.Trim('\t');
                    var component = LoadComponent(str);
                    // Lines with no known prefix, or that fail to parse as any tried type, are
                    // skipped.
                    if (component == null) continue;

                    // Initializers run in order: ComponentType first creates a throwaway component
                    // of that type, then Component replaces it with the parsed one.
                    var signComponent = new TopoSignComponent()
                    {
                        ComponentType = component.ComponentType,
                        Component = component
                    };
                    sign.Components.Add(signComponent);
                } while (!sr.EndOfStream);
                if (sign != null)
                    values.Add(sign);
            }
            catch (SystemException)
            {
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

            return values;
        }

        /// <summary>
        /// Writes each sign as "[Sign]", "Name = …", an optional ";;" description, then whatever
        /// Bound.Save and each component's Save write, then a blank line. FileMode.Create replaces
        /// any existing file.
        /// </summary>
        public override bool Save(string strFilename, List<TopoSign> values)
        {
            FileStream fs = new FileStream(strFilename, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs, FileEncoding);
            bool bRes = true;
            try
            {
                foreach (TopoSign value in values)
                {
                    sw.WriteLine("[Sign]");
                    sw.WriteLine(@"Name = " + value.Name);
                    if (!string.IsNullOrEmpty(value.Description))
                        sw.WriteLine(string.Format(@"{0}{1}", strCommentPrefix, value.Description));

                    value.Bound.Save(sw);

                    foreach (TopoSignComponent topoComponent in value.Components)
                    {
                        topoComponent.Component.Save(sw);
                    }
                    sw.WriteLine("");
                }
            }
            catch
            {
                bRes = false;
            }
            finally
            {
                sw.Close();
                fs.Close();
            }

            return bRes;
        }

        /// <summary>
        /// Prefixes are tried longest first and compared case-insensitively, so a longer prefix
        /// wins over a shorter one that begins it ("Textdir" over "T").
        /// </summary>
        private SignComponent LoadComponent(string strData)
        {
            // Проверим есть ли подходящие типы
            if (!mapPrefixType.OrderByDescending(x => x.Key.Length).Any(x => strData.ToUpper().StartsWith(x.Key.ToUpper())))
                return null;

            Type recordType =
                mapPrefixType.OrderByDescending(x => x.Key.Length).First(x => strData.ToUpper().StartsWith(x.Key.ToUpper())).Value;
            // Создаем новую запись
            var component = (SignComponent)Activator.CreateInstance(recordType);
            if (component == null) return null;

            // Отрежем префикс
            strData = strData.Remove(0, component.Prefix.Length).Trim(' ');

            // Пробуем инициализировать компонент
            if (component.LoadData(strData))
                return component;

            // Если не удалось, пробуем дать шанс типам Arc и Circle
            if (component.ComponentType == TopoSingComponentType.Arc)
            {
                // Data that fails to parse as an Arc is tried again as a Circle, using the same
                // text after the Arc prefix.
                component = (SignComponent)Activator.CreateInstance(typeof(SignComponentCircle));
                if (component.LoadData(strData))
                {
                    return component;
                }
            }
            else
                if (component.ComponentType == TopoSingComponentType.Circle)
                {
                    // The reverse retry: data that fails as a Circle is tried as an Arc.
                    component = (SignComponent)Activator.CreateInstance(typeof(SignComponentArc));
                    if (component.LoadData(strData))
                    {
                        return component;
                    }
                }

            return null;
        }
    }

    public class TopoRuleSerializerTopoplan : TopoRuleSerializer
    {
        public override TopoSignFileFormat TopoSignSerializerFormat
        {
            get { return TopoSignFileFormat.Topoplan; }
        }

        /// <summary>
        /// Reads "[Rule]" blocks. Lines starting with ';' other than ";;" are skipped, which covers
        /// the ";N" counters written by Save. "GraphView =" opens a new graph view, and every other
        /// line is passed to the last one opened; a line that fails there is skipped.
        /// </summary>
        public override List<TopoRule> Load(string strFilename)
        {
            FileStream fs = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, FileEncoding);
            TopoRule rule = null;
            List<TopoRule> values = new List<TopoRule>();
            
            try
            {
                do
                {
                    var str = sr.ReadLine().Trim();

                    if (string.IsNullOrEmpty(str)) continue;

                    if (str.ToUpper() == "[RULE]")
                    {
                        if (rule != null)
                            values.Add(rule);
                        rule = new TopoRule(false, true);
                    }
                    else if (rule != null)
                    {
                        if (str.ToUpper().StartsWith("NAME = "))
                        {
                            var name = str.Remove(0, "NAME = ".Length).Trim();
                            if (!name.Contains(';'))
                            {
                                rule.Name = name;
                            }
                            else
                            {
                                var indexOfSep = name.IndexOf(';');

                                rule.Description = name.Remove(0, indexOfSep + 1).Trim();
                                rule.Name = name.Remove(indexOfSep).Trim();
                            }
                            continue;
                        }

                        if (str.ToUpper().StartsWith(strCommentPrefix))
                        {
                            var description = str.Remove(0, strCommentPrefix.Length);
                            rule.Description = description;
                            continue;
                        }
                        if (str.ToUpper().StartsWith(";"))
                            continue;

                        // The comparison is upper-cased, so "GRAPHVIEW =" also matches. The number
                        // after "=" is not read.
                        if (str.ToUpper().StartsWith("GraphView =".ToUpper()))
                        {
                            rule.GraphViews.Add(new TopoRuleGraphView(false));
                        }
                        else
                        {
                            // A line that does not parse, or comes before the first GraphView, is
                            // skipped, so the rest of the rule and the rules after it still load.
                            try { rule.GraphViews.Last().LoadData(str); }
                            catch (SystemException) { }
                        }
                    }
                } while (!sr.EndOfStream);

                // The last rule has no following header, so it is added here.
                if(rule != null)
                values.Add(rule);
            }
            catch (SystemException)
            {
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

            return values;
        }

        /// <summary>
        /// Each rule is preceded by a 1-based ";N" counter line, which Load skips. Then come the
        /// header, the name, an optional ";;" description and the graph views, numbered "GraphView
        /// = 1", "GraphView = 2" and so on, each after a blank line.
        /// </summary>
        public override bool Save(string strFilename, List<TopoRule> values)
        {
            FileStream fs = new FileStream(strFilename, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs, FileEncoding);
            bool bRes = true;
            try
            {
                int i = 0;
                foreach (TopoRule value in values)
                {
                    i++;
                    sw.WriteLine(";" + i);
                    sw.WriteLine("[Rule]");
                    sw.WriteLine(@"Name = " + value.Name);
                    if (!string.IsNullOrEmpty(value.Description))
                        sw.WriteLine(string.Format("{0}{1}", strCommentPrefix, value.Description));
                    int j = 0;
                    foreach (TopoRuleGraphView topoGraphView in value.GraphViews)
                    {
                        j++;
                        sw.WriteLine();
                        sw.WriteLine(@"GraphView = " + j);
                        topoGraphView.SaveData(sw);
                    }
                    sw.WriteLine("");
                }
            }
            catch
            {
                bRes = false;
            }
            finally
            {
                sw.Close();
                fs.Close();
            }

            return bRes;
        }
    }

    /// <summary>
    /// Holds rules and signs in one SerializableData value and writes or reads it as a single XML
    /// document at the file name given to the constructor.
    /// </summary>
    public class TopoXmlSerializer : TopoSerializer
    {
        public override TopoSignFileFormat TopoSignSerializerFormat
        {
            get { return TopoSignFileFormat.XML; }
        }

        /// <summary>
        /// A struct, so Load replaces both lists at once by assigning the whole value.
        /// </summary>
        [Serializable]
        public struct SerializableData
        {
            public List<TopoRule> rules;
            public List<TopoSign> signs;
        }

        private string strFileName = "";
        private SerializableData _data;
        private readonly XmlSerializer _serializer;

        #region CONSTRUCTORs & DESTRUCTORs
        public TopoXmlSerializer(string strName)
        {
            strFileName = strName;
            _data.rules = new List<TopoRule>() { };
            _data.signs = new List<TopoSign>() { };

            // XmlSerializer must know every concrete type that can appear behind a base-typed
            // member. A new component, offset, bound or color class has to be listed here, or
            // serializing an instance of it fails.
            _serializer = new XmlSerializer(typeof(SerializableData), new [] {typeof(OffsetComponentLine),
                typeof(OffsetComponentXLine),
                typeof(OffsetComponentSign),
                typeof(SignComponentUndefined),
                typeof(SignComponentScale),
                typeof(SignComponentFill),
                typeof(SignComponentWidth),
                typeof(SignComponentColor),
                typeof(SignComponentMove),
                typeof(SignComponentLine),
                typeof(SignComponentLineTo),
                typeof(SignComponentPolygon),
                typeof(SignComponentPolygonTo),
                typeof(SignComponentCircle),
                typeof(SignComponentArc),
                typeof(SignComponentCircleTo),
                typeof(SignComponentStyle),
                typeof(SignComponentText),
                typeof(SignComponentTextDir),
                typeof(TopoSingBoundRectangle),
                typeof(TopoSingBoundCircle),
                typeof(TopoSingBoundExtended),
                typeof(TopoColor)});
        }

        ~TopoXmlSerializer()
        {
            // The lists may still be held by whoever took them from Rules or Signs, so they are let
            // go, not emptied.
            try
            {
                _data.signs = null;
                _data.rules = null;
            }
            catch { }
        }
        #endregion

        public List<TopoRule> Rules
        {
            // Returns the stored list itself, so changes made through it are written by the next
            // Save.
            get { return _data.rules; }
            // Stores a copy of value; a list the getter handed out before keeps its items. A null
            // value throws from ToList.
            set
            {
                _data.rules = value.ToList();
            }
        }

        public List<TopoSign> Signs
        {
            get { return _data.signs; }
            // Same as Rules: a copy is stored.
            set
            {
                _data.signs = value.ToList();
            }
        }

        /// <summary>
        /// Returns false on an empty file name, which writes nothing, or any error.
        /// </summary>
        public bool Save()
        {
            try
            {
                if (strFileName == "")
                    return false;
                using (FileStream fs = new FileStream(strFileName, FileMode.Create))
                {
                    _serializer.Serialize(fs, _data);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// On success both lists are replaced by the file's content. On an empty file name or any
        /// error it returns false, and the earlier lists stay.
        /// </summary>
        public bool Load()
        {
            try
            {
                if (strFileName == "")
                    return false;
                using (FileStream fs = new FileStream(strFileName, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    _data = (SerializableData)_serializer.Deserialize(fs);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

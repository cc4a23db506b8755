/*
 * Defines a sign, which is a named list of drawing components with a bound, and the wrapper that
 * pairs each component with its type. Both appear in a property grid and can be written to XML.
 * Setting a TopoSign's Name goes through TopoRulesManager.nextSignName when CanGenerateNextName is
 * on. Setting BoundType replaces Bound with a new object of the chosen kind. TopoSignComponent
 * maps a component type to a SignComponent subclass found by reflection, so assigning
 * ComponentType creates a fresh component. Equality compares content field by field, including the
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ZenneRex
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TopoSign
    {
        /// <summary>
        /// Parameterless, as XmlSerializer requires. Name is set while CanGenerateNextName is still
        /// false, so "Sign" is not renamed, and setting BoundType creates the default rectangle
        /// Bound.
        /// </summary>
        public TopoSign()
        {
            Name = "Sign";
            Description = "";
            Components = new List<TopoSignComponent>();
            CanGenerateNextName = false;
            BoundType = TopoSingBoundType.Rectangle;
        }

        public TopoSign(bool generateNextName)
        {
            Name = "Sign";
            Description = "";
            Components = new List<TopoSignComponent>();
            CanGenerateNextName = generateNextName;
            BoundType = TopoSingBoundType.Rectangle;
        }

        /// <summary>
        /// Components are rebuilt from cloned SignComponents and Bound is cloned, so the copy
        /// shares neither with the source. CanGenerateNextName is off, so Name keeps the source's
        /// value.
        /// </summary>
        public TopoSign(TopoSign sign)
        {
            Name = sign.Name;
            Description = sign.Description;
            Components = new List<TopoSignComponent>();

            foreach (var component in sign.Components)
            {
                var topoSignComponent=new TopoSignComponent();
                topoSignComponent.Component = component.Component.Clone();
                Components.Add(topoSignComponent);
            }
            CanGenerateNextName = false;

            Bound = sign.Bound.Clone();
        }

        [XmlIgnore]
        [Category("Дополнительно")]
        [DisplayName("Вхождение в правила")]
        public string UsedInRules
        {
            // Joins with ", " the names of current rules whose UsedSignsNames contains this sign's
            // Name, e.g. "R1, R3". It reads TopoRulesManager.CurrentRulesList, so that list must
            // exist.
            get
            {
                string ruleNames = "";

                foreach (TopoRule rule in TopoRulesManager.CurrentRulesList)
                {
                    if (rule.UsedSignsNames.Contains(Name))
                        ruleNames += (ruleNames == "" ? "" : ", ") + rule.Name;
                }

                return ruleNames;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool CanGenerateNextName { get; set; }

        private string _Name;

        [Category("Общее")]
        [DisplayName(" Название")]
        [PropertyOrder(0)]
        public string Name
        {
            get { return _Name; }
            // With the flag on, a name already used in CurrentSignsList (ignoring case) gets a
            // suffix, e.g. "Tree" becomes "Tree_1". The sign's own entry counts too, so a listed
            // sign given its current name is renamed.
            set { _Name = CanGenerateNextName ? TopoRulesManager.nextSignName(value) : value; }
        }

        [Category("Общее")]
        [DisplayName(" Описание")]
        [PropertyOrder(1)]
        public string Description { get; set; }

        [XmlIgnore]
        [Category("Общее")]
        [DisplayName(" Тип границы")]
        [PropertyOrder(3)]
        [TypeConverter(typeof(EnumTypeConverter))]
        public TopoSingBoundType BoundType
        {
            // Reads Bound.Type, so Bound must be set.
            get { return Bound.Type; }
            set
            {
                // Rectangle and Circle are handled explicitly, and any other value gives an
                // Extended bound. The previous bound's data is discarded.
                if (value == TopoSingBoundType.Rectangle)
                    Bound = new TopoSingBoundRectangle();
                else if (value == TopoSingBoundType.Circle)
                    Bound = new TopoSingBoundCircle();
                else
                    Bound = new TopoSingBoundExtended();
            }
        }

        [Category("Общее")]
        [DisplayName("Граница")]
        [PropertyOrder(4)]
        public TopoSingBound Bound { get; set; }

        [Category("Общее")]
        [DisplayName("Компоненты")]
        [PropertyOrder(2)]
        [TypeConverter(typeof(SignComponentConverter))]
        [System.ComponentModel.Editor(typeof(ComponentListEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<TopoSignComponent> Components { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? Name : string.Format("{0} ({1})", Description, Name);
        }

        /// <summary>
        /// Requires the same runtime type, then a case-sensitive equal name, equal description,
        /// bound type and bound, and components equal pairwise in the same order.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj.GetType() != this.GetType())
                return false;

            TopoSign sign = (TopoSign)obj;

            if (this.Name != sign.Name)
                return false;
            if (this.Description != sign.Description)
                return false;
            if (this.BoundType != sign.BoundType)
                return false;
            if (!this.Bound.Equals(sign.Bound))
                return false;

            if (this.Components.Count != sign.Components.Count)
                return false;
            for (int i = 0; i < this.Components.Count; i++)
            {
                if (!this.Components[i].Equals(sign.Components[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Uses only Name. Signs equal under Equals share a name, so they hash alike.
            return Name?.GetHashCode() ?? 0;
        }
    }

    [Serializable]
    [DisplayName("компонентов значка")]
    public class TopoSignComponent
    {
        /// <summary>
        /// Shared map from component type to SignComponent subclass, filled once by the first
        /// TopoSignComponent constructed.
        /// </summary>
        private static Dictionary<TopoSingComponentType, Type> mapComponentType;

        /// <summary>
        /// ComponentType = Undefined creates the class registered for Undefined, or
        /// SignComponentUndefined if none is registered.
        /// </summary>
        public TopoSignComponent()
        {
            InitTypeList();
            ComponentType = TopoSingComponentType.Undefined;
        }

        /// <summary>
        /// Setting ComponentType creates a fresh component, which is then replaced by a clone of
        /// the source's.
        /// </summary>
        public TopoSignComponent(TopoSignComponent component)
        {
            InitTypeList();
            ComponentType = component.ComponentType;
            Component = component.Component.Clone();
        }

        public override bool Equals(Object obj)
        {
            if (obj.GetType() != this.GetType())
                return false;

            TopoSignComponent component = (TopoSignComponent)obj;

            if (this.ComponentType != component.ComponentType)
                return false;
            if (!this.Component.Equals(component.Component))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [Category("Компонент")]
        [DisplayName("Компонент")]
        public SignComponent Component { get; set; }

        [XmlIgnore]
        [Category("Компонент")]
        [DisplayName("Тип")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public TopoSingComponentType ComponentType
        {
            // Reads the type from Component, so Component must be set.
            get { return Component.ComponentType; }
            set
            {
                // A type with no registered class falls back to SignComponentUndefined.
                if (!mapComponentType.ContainsKey(value))
                {
                    Component = (SignComponent)Activator.CreateInstance(typeof(SignComponentUndefined));
                }
                else
                {
                    Component = (SignComponent)Activator.CreateInstance(mapComponentType[value]);
                }
            }
        }

        public override string ToString()
        {
            return Component.ToString();
        }

        /// <summary>
        /// If two concrete subclasses report the same ComponentType, only the first one returned by
        /// GetTypes is kept.
        /// </summary>
        private void InitTypeList()
        {
            if (mapComponentType != null)
                return;

            mapComponentType = new Dictionary<TopoSingComponentType, Type>();

            var types =
            typeof(SignComponent).Assembly.GetTypes().Where(
                t => t.IsSubclassOf(typeof(SignComponent)) && !t.IsAbstract).ToList();
            foreach (var type in types)
            {
                var instance = (SignComponent)Activator.CreateInstance(type);
                if (!mapComponentType.ContainsKey(instance.ComponentType))
                    mapComponentType.Add(instance.ComponentType, type);
            }
        }
    }
}

/*
 * Models a named line-construction rule that holds a list of graph views, each with offset
 * descriptions built from components. When CanGenerateNextName is true, any name assigned after
 * construction passes through TopoRulesManager.nextRuleName. UsedSignsNames collects the distinct
 * sign names used by sign components. The constructors cover XML loading, creation with an
 * optional default view, and copying.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;

namespace ZenneRex
{
    [Serializable]
    public class TopoRule
    {
        /// <summary>
        /// XmlSerializer uses this constructor. CanGenerateNextName stays false, so loaded names
        /// are kept exactly as stored.
        /// </summary>
        public TopoRule()
        {
            Name = "NewRule";
            Description = "";
            GraphViews = new List<TopoRuleGraphView>();
            CanGenerateNextName = false;
        }

        /// <summary>
        /// Name is assigned while CanGenerateNextName still holds its default false, so "NewRule"
        /// is stored as is. Only later assignments to Name go through nextRuleName.
        /// </summary>
        public TopoRule( bool bCreateDefaults, bool generateNextName = true )
        {
            Name = "NewRule";
            Description = "";
            GraphViews = new List<TopoRuleGraphView>();
            CanGenerateNextName = generateNextName;
            if( bCreateDefaults )
            {
                GraphViews.Add( new TopoRuleGraphView( true ) );
            }
        }

        /// <summary>
        /// Graph views are copied one by one through TopoRuleGraphView's copy constructor rather
        /// than shared with source.
        /// </summary>
        public TopoRule( TopoRule source, string strNewName, bool generateNextName = false )
        {
            // As in the other constructors, strNewName is stored before the flag is set, so it is
            // never passed through nextRuleName.
            Name = strNewName;
            Description = source.Description;
            GraphViews = new List<TopoRuleGraphView>();
            CanGenerateNextName = generateNextName;
            foreach( TopoRuleGraphView g in source.GraphViews )
            {
                GraphViews.Add( new TopoRuleGraphView( g ) );
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool CanGenerateNextName { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public List<string> UsedSignsNames
        {
            // Builds a new list on each call by walking every view, offset description and
            // component. Duplicates are skipped by exact string comparison, keeping first-seen
            // order: signs A, B, A give [A, B]. No views give an empty list.
            get
            {
                List<string> strNames = new List<string>();

                foreach( TopoRuleGraphView gv in GraphViews )
                {
                    foreach( TopoRuleOffsetDescription rod in gv.LinesOffset )
                    {
                        foreach( OffsetComponent oc in rod.Components )
                        {
                            if( oc.ComponentType == OffsetComponentType.Sign )
                            {
                                OffsetComponentSign osign = (OffsetComponentSign)( oc.Component );
                                if( !strNames.Any( x => x == osign.SignNameForXML ) )
                                    strNames.Add( osign.SignNameForXML );
                            }
                        }
                    }
                }

                return strNames;
            }
        }

        #region Properties

        [Category( "Правило" )]
        [DisplayName( " Название" )]
        [Description( "Название правила построения линии" )]
        [PropertyOrder( 0 )]
        public string Name
        {
            get => _Name;
            // Evaluated on each assignment using the flag's current value.
            set => _Name = CanGenerateNextName
                            ? TopoRulesManager.nextRuleName( value )
                            : value;
        }

        [Category( "Правило" )]
        [DisplayName( " Описание" )]
        [Description( "Описание правила построения линии. Если заполнено, то в списке выводится это поле." )]
        [PropertyOrder( 1 )]
        public string Description { get; set; }

        [Category( "Правило" )]
        [DisplayName( "Графические представления" )]
        [Description( "Первое - для знаков соответствует масштабам 500-1000, второе - 2000-5000" )]
        [PropertyOrder( 2 )]
        [Editor(typeof(ComponentListEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<TopoRuleGraphView> GraphViews { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// An empty Description shows just the name; otherwise Description "Fence" and Name "R1"
        /// give "Fence (R1)".
        /// </summary>
        public override string ToString()
        {
            if( Description == "" )
                return Name;

            return $"{Description} ({Name})";
        }

        private string _Name;

        #endregion
    }
}

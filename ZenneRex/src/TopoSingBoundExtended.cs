/*
 * Boundary with no parameters: it is saved as its prefix alone, accepts any data on load, equals
 * any other instance of exactly the same type and clones to a fresh instance.
 */
using System;
using System.IO;

namespace ZenneRex
{
    [Serializable]
    public class TopoSingBoundExtended : TopoSingBound
    {
        public TopoSingBoundExtended()
        {
        }
        public override bool Equals(object obj)
        {
            return (obj.GetType() == GetType());
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [System.ComponentModel.Browsable(false)]
        public override TopoSingBoundType Type { get { return TopoSingBoundType.Extended; } }
        public override string Prefix { get { return (@"BE"); } }

        /// <summary>
        /// There are no fields to fill, so every input string is accepted.
        /// </summary>
        public override bool LoadData(string strData)
        {
            return true;
        }
        public override void Save(StreamWriter writer)
        {
            writer.WriteLine(Prefix);
        }
        public override string ToString()
        {
            return ("Динамическая");
        }
        public override TopoSingBound Clone()
        {
            return new TopoSingBoundExtended();
        }
    }
}

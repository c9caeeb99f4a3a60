/*
 * Declares a map landmark with position, name and colour that can be sorted and written through a
 * streaming XML writer.
 */
using System;
using SelnoRa.Framework;

namespace SelnoRa.Model {
    public interface ILandMark : IComparable<ILandMark> {
        string Type { get; }
        bool IsEmpty { get; }
        string Name { get; }
        string Color { get; }
        int ColorIx { get; }
        double Lat { get; }
        double Lon { get; }

        string[] ToArray();

        /// <summary>
        /// The With methods return a landmark instead of setting a property, which fits the
        /// get-only members.
        /// </summary>
        ILandMark WithColor(string Color);
        ILandMark WithName(string Name);

        void Save(StreamingXmlWriter xw);
    }
}

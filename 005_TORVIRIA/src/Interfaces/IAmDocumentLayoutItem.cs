/*
 * Contract for comparable document layout items carrying a z-index, a parent item and a layout
 * index.
 */
using System;

namespace TORVIRIA.Interfaces{
    public interface IAmDocumentLayoutItem : IComparable<IAmDocumentLayoutItem> {
        double ZIndex { get; set; }
        IAmDocumentLayoutItem Parent { get; set; }
        long LayoutIndex { get; set; }
    }
}

/*
 * Fields that IFlat and IArchiveFlat share: placement time, size and source.
 */
using System;

namespace Bravetec.Common.Core.Entities
{
    public interface IFlatBase
    {
        DateTime PlacedTime { get; set; }

        int Size { get; set; }

        FlatSource Source { get; set; }
    }
}

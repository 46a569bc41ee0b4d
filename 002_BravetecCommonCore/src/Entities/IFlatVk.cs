/*
 * A posted message record with its link, text, author details, Closed and Archived flags and an
 * archive date. It does not extend IFlatBase.
 */
using System;

namespace Bravetec.Common.Core.Entities
{
    public interface IFlatVk
    {
        string Id { get; set; }
        string VkLink { get; set; }
        string Message { get; set; }
        
        DateTime DatePosted { get; set; }

        string OwnerName { get; set; }
        int OwnerId { get; set; }
        string OwnerPhoto { get; set; }

        bool Closed { get; set; }

        DateTime DateArchived { get; set; }
        bool Archived { get; set; }
        
        Region Region { get; set; }        
    }
}

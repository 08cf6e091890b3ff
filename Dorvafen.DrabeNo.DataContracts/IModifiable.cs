/*
 * Contract for editable records with an ID, a read-only Type, a modification date and user, a
 * disabled flag, and a Clone method.
 */
using System;

namespace Dorvafen.DrabeNo.DataContracts
{
    public interface IModifiable
    {
        int ID { get; set; }

        string Type { get; }

        string Description { get; set; }

        DateTime ModifiedDate { get; set; }

        string ModifiedByUser { get; set; }

        bool IsDisabled { get; set; }

        IModifiable Clone();
    }
}

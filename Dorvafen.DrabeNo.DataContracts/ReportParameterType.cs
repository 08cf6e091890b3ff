/*
 * Kinds of report parameter value, numbered from Boolean at 0 to String at 4.
 */
using System;

namespace Dorvafen.DrabeNo.DataContracts
{
    public enum ReportParameterType
    {
        Boolean,
        DateTime,
        Integer,
        Float,
        String
    }
}

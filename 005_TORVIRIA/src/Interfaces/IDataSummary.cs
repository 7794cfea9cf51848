/*
 * Contract for types that can produce a single summary DataRow.
 */
using System.Data;

namespace TORVIRIA.Interfaces
{
    public interface IDataSummary
    {
        DataRow GetSummaryRow();
    }
}

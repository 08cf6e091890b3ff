/*
 * Supplies the prescription XML that the tests pass to the adapter as message content.
 */
namespace Dorvafen.Tests
{
    /// <summary>
    /// Messages as prescribing software sends them.
    /// </summary>
    internal static class Messages
    {
        public static string Prescription(string scid)
        {
            // Everything but the SCID is fixed, with an empty GUID and one item at sequence 1, so
            // messages built from different SCIDs differ only in that element.
            return "<ePrescription xmlns=\"http://prescribing.example/integration/v1\">" +
                "<SCID>" + scid + "</SCID><GUID></GUID><CreatedDate>2026-01-01T00:00:00</CreatedDate>" +
                "<Items><Item><Sequence>1</Sequence><Content><PrescribedItem><PrescriptionDate>2026-12-01T09:30:00</PrescriptionDate>" +
                "<Drug>Amoxicillin 500mg capsule</Drug></PrescribedItem></Content></Item></Items>" +
                "</ePrescription>";
        }
    }
}

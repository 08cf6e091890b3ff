/*
 * Plain record of an ePrescription's Medview status and patient identifiers, where IHI and
 * Medicare number may be absent.
 */
namespace Dorvafen.DrabeNo.DataContracts.Prescription
{
    public class EPrescriptionMedview
    {
        public long EPrescriptionID { get; set; }

        public long? IHI { get; set; }

        public long? MedicareNo { get; set; }

        public byte MedviewStatus { get; set; }

        public string DvaNumber { get; set; }
    }
}

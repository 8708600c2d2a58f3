namespace SymeMex.Operations.Services
{
    /// <summary>
    /// Facts about an uploaded results file, sent beside it as a small XML text.
    /// </summary>
    public class MetaData
    {
        public int NoOfCases { get; set; }

        public override string ToString()
        {
            return "<MetaData><NoOfCases>" + NoOfCases + "</NoOfCases></MetaData>";
        }
    }
}

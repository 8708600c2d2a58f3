namespace SymeMex.Operations.Enums
{
    /// <summary>
    /// What an uploaded results file holds.
    /// </summary>
    public enum DataType
    {
        Xml = 1
    }
}

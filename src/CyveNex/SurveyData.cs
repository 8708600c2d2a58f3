namespace CyveNex
{
    /// <summary>
    /// One row of the survey list: its folder, the name from the server, the name shown, the .msf
    /// file and whether partial responses are saved for it.
    /// </summary>
    public class SurveyData
    {
        public string folder { get; set; }
        public string name { get; set; }
        public string displayname { get; set; }
        public string msf { get; set; }
        public bool HasPartials { get; set; }
    }
}

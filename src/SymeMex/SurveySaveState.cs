/*
 * Groups the data kept for a saved survey: the current user, survey and folder names, its state as
 * a string, attachments and a partial-save name.
 */
using System;

using SolvaTix;

using CyveNex;

namespace SymeMex
{
    public class SurveySaveState
    {
        public SurveySaveState()
        {
        }

        public User CurrentUser { get; set; }
        public string SurveyName { get; set; }
        public string SurveyFolderName { get; set; }
        public string SurveyStateData { get; set; } // json
        public AttachmentsDict<String, string> Attachments { get; set; }
        public string PartialSaveName { get; set; } // sometimes only need to timestamp
    }

}

/*
 * Lists, submits and deletes the saved partial interviews of one survey, each an XML
 * SurveySaveState file under FolderHelper.PartialsFolder in a sub-folder named after the last
 * segment of the survey folder. GetPartials loads every such file into Partials, sorted by file
 * name. The three commands store the chosen pair in CurrentItem and then raise an event for the
 * page to act on. SurveyFolder must be set before GetPartials, ClosePartial, DeletePartial or the
 * all-partials methods, because they build their paths from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SymeMex.Operations.Commands;
using SymeMex.Operations.Services;
using SolvaTix;

namespace SymeMex.Models
{
    /// <summary>
    /// The partial interviews of one survey: each is a SurveySaveState file named after the partial in the
    /// survey's sub-folder of the partials folder.
    /// </summary>
    public class ManagePartialsViewModel : BaseViewModel
    {
        private List<KeyValuePair<string, SurveySaveState>> _partials = new List<KeyValuePair<string, SurveySaveState>>();

        public ManagePartialsViewModel()
        {
            // Each command hands its parameter to Select, which casts it to the key/value pair, so
            // the bound parameter must be one of the Partials items; CanExecute is always true.
            OpenCommand = new RelayCommand(param => Select(param, PartialStart), param => true);
            CloseCommand = new RelayCommand(param => Select(param, PartialClose), param => true);
            DeleteCommand = new RelayCommand(param => Select(param, PartialDelete), param => true);
        }

        public event EventHandler PartialStart;
        public event EventHandler PartialClose;
        public event EventHandler PartialDelete;

        public RelayCommand OpenCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }

        public string SurveyName { get; set; }
        public string SurveyFolder { get; set; }

        public List<KeyValuePair<string, SurveySaveState>> Partials
        {
            get { return _partials; }
            set
            {
                _partials = value;
                RaisePropertyChanged("Partials");
            }
        }

        public KeyValuePair<string, SurveySaveState> CurrentItem { get; set; }

        private void Select(object item, EventHandler handler)
        {
            // CurrentItem is set before the handler runs so that subscribers can read which
            // partial was chosen; a parameter that is not such a pair throws here.
            CurrentItem = (KeyValuePair<string, SurveySaveState>)item;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public void GetPartials()
        {
            Partials = PartialFiles(SurveyFolder)
                .Select(f => new KeyValuePair<string, SurveySaveState>(Path.GetFileNameWithoutExtension(f), SurveySaveFile.Load(f)))
                .OrderBy(p => p.Key).ToList();
        }

        public string PartialPath(string surveyFolder, string name)
        {
            // Only the last segment of surveyFolder is kept, so "/data/surveys/Audit" and "Audit"
            // both give PartialsFolder/Audit/<name>.xml.
            return Path.Combine(FolderHelper.PartialsFolder, Path.GetFileName(surveyFolder ?? string.Empty), name + ".xml");
        }

        private IEnumerable<string> PartialFiles(string surveyFolder)
        {
            // Passing an empty name gives ".../Audit/.xml", whose directory is the survey's
            // partials folder.
            string folder = Path.GetDirectoryName(PartialPath(surveyFolder, string.Empty));
            // A missing folder means there are no partials yet, so an empty array is returned
            // instead of letting GetFiles throw.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0];
        }

        public bool HasPartials(string surveyFolder)
        {
            return PartialFiles(surveyFolder).Any();
        }

        public bool PartialExists(string surveyFolder, string name)
        {
            return File.Exists(PartialPath(surveyFolder, name));
        }

        public string CreateNewPartialName(string surveyFolder)
        {
            int number = 1;
            // Names are tried from 1 upward and the first free one is returned: with "Partial 1"
            // and "Partial 3" on disk, the result is "Partial 2".
            while (PartialExists(surveyFolder, "Partial " + number.ToString()))
            {
                number++;
            }
            return "Partial " + number.ToString();
        }

        /// <summary>
        /// Submits the partial as it stands: its response goes out with the survey's other responses.
        /// </summary>
        public void ClosePartial(string name)
        {
            SurveySaveState state = SurveySaveFile.Load(PartialPath(SurveyFolder, name));
            string surveyFile = SurveyViewModel.FindSurveyFile(state.SurveyFolderName, state.SurveyName);
            // The partial file is removed only when a survey file is found and StoreResponse
            // reports success; otherwise the file stays on disk and the failure is only logged.
            // Null attachments are replaced with an empty dictionary.
            if (surveyFile != null && Utils.Locator.Survey.StoreResponse(state.SurveyFolderName, surveyFile, state.SurveyStateData,
                state.Attachments ?? new AttachmentsDict<string, string>(), true, string.Empty))
            {
                DeletePartialFile(SurveyFolder, name);
            }
            else
            {
                DrabeTor.Info("Could not submit partial " + name + " of " + SurveyFolder);
            }
        }

        /// <summary>
        /// Deletes the partial and the files attached to it.
        /// </summary>
        public void DeletePartial(string name)
        {
            SurveySaveState state = SurveySaveFile.Load(PartialPath(SurveyFolder, name));
            if (state.Attachments != null)
            {
                // Attachments are deleted before the partial file, because that file holds the
                // only list of their paths.
                foreach (string file in state.Attachments.Values.Where(File.Exists))
                {
                    File.Delete(file);
                }
            }
            DeletePartialFile(SurveyFolder, name);
        }

        internal void DeletePartialFile(string surveyFolder, string name)
        {
            File.Delete(PartialPath(surveyFolder, name));
        }

        public void CloseAllPartials()
        {
            // Each ClosePartial reloads its own file; a failed submission leaves that partial in
            // place and the loop goes on with the rest.
            foreach (string name in PartialFiles(SurveyFolder).Select(Path.GetFileNameWithoutExtension).ToList())
            {
                ClosePartial(name);
            }
        }

        public void DeleteAllPartials()
        {
            // Each partial is removed together with its attachments, one file at a time.
            foreach (string name in PartialFiles(SurveyFolder).Select(Path.GetFileNameWithoutExtension).ToList())
            {
                DeletePartial(name);
            }
        }
    }
}

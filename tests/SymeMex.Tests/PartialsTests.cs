/*
 * Checks saving a survey part way through as a partial, resuming it, and submitting or deleting it
 * from the Manage partials page. SurveyPhone.ToPageTwo fills the first page. SavePartial then
 * opens Save, accepts the offered name and confirms, returning the next screen. Submitted answers
 * are checked in SurveyPhone.Responses, and the survey row loses its HasPartials mark once no
 * partial is left.
 */
using Xunit;

namespace SymeMex.Tests
{
    public class PartialsTests
    {
        /// <summary>Takes the survey to page two and saves it there as a partial; returns the screen shown after.</summary>
        private static string SavePartialOnPageTwo(Phone.Device phone)
        {
            SurveyPhone.ToPageTwo(phone);
            return SavePartial(phone);
        }

        /// <summary>Saves the survey as a partial under the name offered; returns the screen shown after.</summary>
        private static string SavePartial(Phone.Device phone)
        {
            // The Save link must show the name entry. Tapping OK keeps the offered name.
            Assert.Contains("[entry txtPartialName]", phone.Command("link Save"));
            phone.Command("tap btnOK");
            return phone.Command("answer OK");
        }

        [Fact]
        public void SavedPartialIsMarkedListedAndContinuesWhereItWasSaved()
        {
            var phone = SurveyPhone.Start();

            string screen = SavePartialOnPageTwo(phone);
            Assert.Contains("== Manage partials ==", screen);
            Assert.Contains("[row] Partial 1", screen);
            Assert.Contains("[row] Site visit (HasPartials)", phone.Command("back"));

            Assert.Contains("== Manage partials ==", phone.Command("tap Site visit (HasPartials)"));
            // The partial reopens on the page it was saved on, so only q3 is left to fill.
            Assert.Contains("Page 2 of 2", phone.Command("tap Partial 1"));
            phone.Command("fill q3 4");
            Assert.Contains("== Site ID ==", phone.Command("submit"));

            // Answers given before and after the save are sent together as one response, marked
            // complete.
            Assert.Contains("q1: Ann\r\nq2: Good\r\nq3: 4\r\n", SurveyPhone.Responses);
            Assert.Contains("Status: complete\r\n", SurveyPhone.Responses);
            phone.Command("back");
            screen = phone.Command("back");
            Assert.Contains("[row] Site visit", screen);
            Assert.DoesNotContain("HasPartials", screen);
            phone.Stop();
        }

        [Fact]
        public void PartialsSubmittedAndDeletedOnManagePartialsLeaveTheList()
        {
            // The siteid line is removed from the survey text. Without it, the later submit is not
            // expected to reach the Site ID page that the first test sees.
            var phone = SurveyPhone.Start(SurveyPhone.Survey.Replace("siteid: yes\n", ""));
            SavePartialOnPageTwo(phone);
            phone.Command("back");
            phone.Command("tap Site visit (HasPartials)");
            phone.Command("tap btnNewSurvey");
            phone.Command("fill q1 Bob");
            phone.Command("submit");
            // The second save gets the next offered name, Partial 2.
            Assert.Contains("[row] Partial 2", SavePartial(phone));

            // The first listed partial is submitted and the next is deleted, each after a Yes. The
            // submitted one is sent marked incomplete, and the deleted answers never reach the
            // responses.
            phone.Command("tap PartialSubmit.png");
            phone.Command("answer Yes");
            phone.Command("tap PartialDelete.png");
            string screen = phone.Command("answer Yes");

            Assert.DoesNotContain("Partial ", screen);
            Assert.Contains("q1: Ann\r\n", SurveyPhone.Responses);
            Assert.Contains("Status: incomplete\r\n", SurveyPhone.Responses);
            Assert.DoesNotContain("Bob", SurveyPhone.Responses);
            Assert.DoesNotContain("HasPartials", phone.Command("back"));
            phone.Stop();
        }
    }
}

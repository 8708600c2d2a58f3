/*
 * Carries an email's recipient address, subject, body text and whether that body is HTML.
 */
using System;

namespace SymeMex.Models
{
    public class CEmailAlert
    {
        #region Public Properties

        public String Address { get; set; }
        public String Subject { get; set; }
        public String Body { get; set; }
        public bool IsHtml { get; set; }
        #endregion
    }
}

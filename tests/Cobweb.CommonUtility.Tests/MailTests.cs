/*
 * Sends real mail to the local SMTP server that the test script starts, then reads delivered
 * messages back from its maildir. Subjects carry a GUID so each test finds exactly its own mail.
 */
using System;
using System.IO;
using System.Linq;
using Cobweb.CommonUtility.Network;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class MailTests
    {
        /// <summary>
        /// The mail whose text holds the subject, from the maildir of the SMTP server that tests/run.sh starts.
        /// </summary>
        static string ReceivedMail(string subject)
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("COBWEB_TEST_MAILDIR"), "new");
            // Single throws when no file, or more than one file, holds the subject, so a missing
            // or duplicated delivery fails the test.
            return Directory.GetFiles(folder).Select(File.ReadAllText).Single(text => text.Contains(subject));
        }

        [Fact]
        public void SendMailDeliversSubjectBodyAndAttachment()
        {
            string subject = "report " + Guid.NewGuid();
            string attachment = Path.Combine(Path.GetTempPath(), "cobweb-attachment.txt");
            File.WriteAllText(attachment, "attached");

            Assert.True(EmailHelper.SendMail(subject, "<b>body</b>", "mes@example.com", "boss@example.com", "127.0.0.1", "mes", "pw", attachment));
            string mail = ReceivedMail(subject);
            Assert.Contains("boss@example.com", mail);
            // The attachment's file name in the raw message shows it was attached.
            Assert.Contains("cobweb-attachment.txt", mail);

            // A missing attachment path makes SendMail return false rather than throw.
            Assert.False(EmailHelper.SendMail(subject, "body", "mes@example.com", "boss@example.com", "127.0.0.1", "mes", "pw", attachment + ".missing"));
        }

        [Fact]
        public void SendToEmailDeliversToBothRecipients()
        {
            string subject = "alarm " + Guid.NewGuid();
            // Both recipients must appear in the one delivered message.
            Assert.True(new EmailHelper().SendToEmail("boss@example.com", "team@example.com", subject, "line down", "mes@example.com", "pw", "127.0.0.1", 25));
            string mail = ReceivedMail(subject);
            Assert.Contains("boss@example.com", mail);
            Assert.Contains("team@example.com", mail);
        }

        [Fact]
        public void SendToEmailFailsWithoutSettingsOrServer()
        {
            // The test config has no Email* settings.
            Assert.False(new EmailHelper().SendToEmail("boss@example.com", "team@example.com", "no settings", "body"));
            // Nothing listens on port 1, so the send fails and returns false instead of throwing.
            Assert.False(new EmailHelper().SendToEmail("boss@example.com", "team@example.com", "no server", "body", "mes@example.com", "pw", "127.0.0.1", 1));
        }
    }
}

/*
 * Tests a Windows Forms adventure-finder form. One test checks the window title and the Start
 * button once the form is shown. The other writes fake turn-report pages into a fresh temp folder
 * and makes that folder the current directory. It then clicks Start and compares every line of
 * Kalandok.txt after the first with the expected rows. A finally block restores the previous
 * working directory and deletes the folder.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KalandKereso.Tests
{
    public class frmKalandKeresoTests
    {
        // Sets the next entry's notes and eye block apart from the one before it.
        private const string xToltelek = "Egy öreg vándor mesél a környék titkairól, és útbaigazít a hegyek felé vezető ösvényen, ahol régi romok rejtőznek.<BR>\r\n";

        /// <summary>
        /// Wraps the given report text in a fixed HTML page skeleton, with CRLF line endings, so
        /// each fake page has the same layout around its entries.
        /// </summary>
        private static void Oldal(string xMappa, string xNev, string xJelentes)
        {
            File.WriteAllText(Path.Combine(xMappa, xNev), "<HTML><BODY>\r\n<SCRIPT>tableheadvekony3();</SCRIPT>\r\n"
                + "<TABLE><TR><TD STYLE='Background: White;'>\r\nA forduló jelentése.<BR>\r\n" + xJelentes
                + "</TD></TR></TABLE>\r\n<SCRIPT>tableendvekony3();</SCRIPT>\r\n</BODY></HTML>\r\n");
        }

        [Fact]
        public void Start_ShowsEnabledStartButton()
        {
            using (frmKalandKereso xForm = new frmKalandKereso())
            {
                xForm.Show();
                Assert.Equal("Kaland Kereso 1.5", xForm.Text);
                Button xStart = (Button)xForm.Controls["cmdStart"];
                Assert.Equal("Start", xStart.Text);
                Assert.True(xStart.Visible && xStart.Enabled);
            }
        }

        [Fact]
        public void Start_WritesLatestTurnsActiveAdventures()
        {
            // A random folder name keeps runs apart and starts each run with no Kalandok.txt left
            // over.
            string xMappa = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(xMappa);
            string xRegi = Directory.GetCurrentDirectory();
            try
            {
                // Turn 133 holds adventure 112, which has a cost of 345, an eye block that finds a
                // cave and a follower warning, and adventure 107, which has a cost of 120 and a
                // spell-test notice.
                Oldal(xMappa, "ab12-133.htm",
                    "(112. kaland, összköltsége 345 TVP.)\r\n{Útnak indítod a kutató szemet. Megpillantasz vele egy barlangot.}\r\n"
                    + "[Figyelem: a kaland során követőt szerezhetsz!]<BR>\r\n" + xToltelek
                    + "(107. kaland, összköltsége 120 TVP.)\r\n[A kaland során varázslatpróbával is szembe kell nézned.]<BR>\r\n" + xToltelek);
                // Adventure 12's eye block finds nothing, and the expected row for it ends in a
                // single space.
                Oldal(xMappa, "ab12-134.htm",
                    "(12. kaland, összköltsége 80 TVP.)\r\n{Útnak indítod a kutató szemet. Nem jelez semmit.}<BR>\r\n" + xToltelek);
                Oldal(xMappa, "ab12-135.htm",
                    "<B>AKTUÁLIS KÜLDETÉSEID:</B><BR>#112 (133. forduló), #107 (133. forduló), #12 (134. forduló).<BR>\r\n");
                Oldal(xMappa, "zz01-009.htm",
                    "(44. kaland, összköltsége 250 TVP.)\r\n[Figyelem: a kaland során követőt szerezhetsz!]<BR>\r\n" + xToltelek);
                Oldal(xMappa, "zz01-010.htm", "<B>AKTUÁLIS KÜLDETÉSEID:</B><BR>#44 (009. forduló).<BR>\r\n");
                // The output file is later read from this folder, so the form writes Kalandok.txt
                // relative to the current directory.
                Directory.SetCurrentDirectory(xMappa);

                using (frmKalandKereso xForm = new frmKalandKereso())
                {
                    xForm.Show();
                    Button xStart = (Button)xForm.Controls["cmdStart"];
                    xStart.PerformClick();

                    Assert.Equal("Eredmény a Kalandok.txt-ben.", xForm.Controls["textBox1"].Text);
                    Assert.True(xStart.Enabled);
                }
                // The first output line is skipped and is not checked.
                string[] xSorok = File.ReadAllLines(Path.Combine(xMappa, "Kalandok.txt"));
                // The expected output lists zz01-010 before ab12-135, with each latest active-list
                // page followed by its adventures in ascending number order. For example,
                // adventure 112's row carries 345 from its cost text, K from its follower warning,
                // and " egy barlangot" from the words after its eye sighting.
                Assert.Equal(new[] {
                    "zz01-010.htm\tAktivak:44 (009. forduló",
                    "\t44\t250\tK\t\t",
                    "ab12-135.htm\tAktivak:112 (133. forduló), 107 (133. forduló), 12 (134. forduló",
                    "\t12\t80\t\t\t ",
                    "\t107\t120\t\tV\t",
                    "\t112\t345\tK\t\t egy barlangot" }, xSorok.Skip(1));
            }
            finally
            {
                // The working directory is reset first, because Windows will not delete a folder
                // that is still the process's current directory.
                Directory.SetCurrentDirectory(xRegi);
                Directory.Delete(xMappa, true);
            }
        }
    }
}

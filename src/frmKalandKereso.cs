/*
 * Windows Forms tool that, on Start, reads each file in the working directory matching
 * ????-???.htm. It flattens and trims each page's HTML, then pulls out adventure entries (number,
 * cost, note text, two flags) plus one summary record of the page's active entries. All records
 * collect in the shared Kalandok list. After sorting, the highest turn per four-character season
 * prefix is found, and only the latest page of each season has its active-entry record written to
 * Kalandok.txt, followed by the earlier entries it refers to. All work runs on the UI thread, with
 * Application.DoEvents keeping the window responsive.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.IO;
namespace KalandKereso
{
	public class frmKalandKereso : System.Windows.Forms.Form
	{
		/// <summary>
		/// Every rndKaland parsed during a run, from all files; cleared at the start of each run.
		/// </summary>
		private ArrayList Kalandok = new ArrayList();
		private string xs=". kaland, összköltsége";
		private System.Windows.Forms.Button cmdStart;
		private System.Windows.Forms.Label label1;
        /// <summary>
        /// Combined length of the two notice strings, used as the window in which notes and notices
        /// count as belonging to the entry just parsed.
        /// </summary>
        private int xl;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;
        private string xk = "[Figyelem: a kaland során követőt szerezhetsz!]";
        private string xv = "[A kaland során varázslatpróbával is szembe kell nézned.]";

		public frmKalandKereso()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            xl = xk.Length + xv.Length;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmKalandKereso));
            this.cmdStart = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cmdStart
            // 
            this.cmdStart.BackColor = System.Drawing.SystemColors.Desktop;
            this.cmdStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cmdStart.ForeColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.cmdStart.Location = new System.Drawing.Point(12, 3);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(205, 24);
            this.cmdStart.TabIndex = 0;
            this.cmdStart.Text = "Start";
            this.toolTip1.SetToolTip(this.cmdStart, resources.GetString("cmdStart.ToolTip"));
            this.cmdStart.UseVisualStyleBackColor = false;
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.label1.Location = new System.Drawing.Point(177, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Pötyös";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 59);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(205, 13);
            this.progressBar1.Step = 1;
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 3;
            this.progressBar1.Value = 100;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.textBox1.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.textBox1.Location = new System.Drawing.Point(12, 33);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(205, 20);
            this.textBox1.TabIndex = 4;
            this.textBox1.Text = "Press START button to process files";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // frmKalandKereso
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(231, 91);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdStart);
            this.Name = "frmKalandKereso";
            this.Text = "Kaland Kereso 1.5";
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmKalandKereso());
		}

		private void cmdStart_Click(object sender, System.EventArgs e)
		{
			// Disabled because Application.DoEvents below lets further clicks be processed, which
			// would otherwise start a second run mid-way.
			cmdStart.Enabled=false;
			textBox1.Text="Reading files...";
			textBox1.Refresh();
			// The ?-pattern relies on names shaped like SSSS-TTT.htm; later code slices the season
			// from characters 0-3 and the turn from 5-7.
			string[] xFiles = System.IO.Directory.GetFiles(".","????-???.htm");
			Kalandok.Clear();
			progressBar1.Maximum=xFiles.Length;
			progressBar1.Value=0;
			foreach (string xFile in xFiles)
			{
				progressBar1.Value+=1;
				progressBar1.Refresh();
				Kereso(System.IO.Path.GetFileName(xFile));
                Application.DoEvents();
			}
			textBox1.Text="Processing data...";
			textBox1.Refresh();
			progressBar1.Maximum=Kalandok.Count;
			progressBar1.Value=0;
			// Sorts by season descending, then cost ascending (see CompareTo); the output order of
			// referenced entries follows this order.
			Kalandok.Sort();
			string xEvad;
			int xFordulo;
			ArrayList xEvfordulo = new ArrayList();
			int i;
			bool van;
			rndKaland k,m;
			foreach(rndKaland o in Kalandok)
			{
				progressBar1.Value+=1;
				progressBar1.Refresh();
				xEvad=o.forcsi.Substring(0,4);
				xFordulo=int.Parse(o.forcsi.Substring(5,3));
				van=false;
				for(i=0;i<xEvfordulo.Count;i++)
				{
					k=(rndKaland)xEvfordulo[i];
					if(k.forcsi.Substring(0,4)==xEvad)
					{
						van=true;
						if(k.szam<xFordulo)
						{
							k.szam=xFordulo;
							xEvfordulo[i]=k;
						}
					}
				}
				// The first record of a new season seeds its maximum with its own turn.
				if(!van)
				{
					m=new rndKaland();
					m.szam=xFordulo;
					m.forcsi=xEvad;
					xEvfordulo.Add(m);
				}
                Application.DoEvents();
			}
			textBox1.Text="Writing output file...";
			textBox1.Refresh();
			progressBar1.Value=0;
			using System.IO.StreamWriter xf=new System.IO.StreamWriter("Kalandok.txt",false,System.Text.Encoding.Default);
			xf.WriteLine(System.DateTime.Now.ToString());
			string xf_hely;
			string[] xkorabban;
			bool xlezart;
			foreach (rndKaland xk in Kalandok)
			{
				progressBar1.Value+=1;
				progressBar1.Refresh();
				Application.DoEvents();
				// Only the summary records built in KalandGyujto are created with szam 0 on
				// purpose; they drive the output.
				if(xk.szam==0)
				{
					xlezart=false;
					foreach(rndKaland xv in xEvfordulo)
					{
						if(xv.forcsi==xk.forcsi.Substring(0,4))
						{
							// Compares the turn as three-digit text with the three file-name digits.
							xlezart=(xv.szam.ToString("000")==xk.forcsi.Substring(5,3));
						}
					}
					if(xlezart)
					{
						xf.WriteLine(xk.forcsi+"\t"+xk.szem);
						// Korábbi körök kiválasztása
						xkorabban=xk.szem.Substring(8).Replace(" ","").Split(',');
						foreach(rndKaland xkr in Kalandok)
						{
							foreach(string xt in xkorabban)
							{
								// Each piece is read as number, "(", turn, "." and more; e.g.
								// "3(012.x" in file SSSS-045.htm gives number 3 and file
								// SSSS-012.htm.
								i=xt.IndexOf("(");
								k.szam=int.Parse(xt.Substring(0,i));
								xf_hely=xt.Substring(i+1);
								i=xf_hely.IndexOf(".");
								xEvad=xf_hely.Substring(0,i);
								// Rebuilds the file name of the earlier turn from the season
								// prefix and the turn text, with the extension as the search
								// pattern spells it.
								xEvad=xk.forcsi.Substring(0,5)+xEvad+".htm";
								// Because the outer loop runs over Kalandok, matches come out in
								// sorted order, not in the order of the pieces.
								if(xkr.szam==k.szam && xkr.forcsi==xEvad)
								{
									xf.Write("\t"+xkr.szam.ToString()+"\t"+xkr.tvp.ToString());
									xf.Write("\t"+(xkr.koveto?"K":"")+"\t"+(xkr.vari?"V":""));
									xf.WriteLine("\t"+xkr.szem);
								}
							}
						}
					}
				}
			}
			Application.DoEvents();
			xf.Flush();
			xf.Close();
			textBox1.Text="Eredmény a Kalandok.txt-ben.";
			progressBar1.Maximum=100;
			progressBar1.Value=100;
			cmdStart.Enabled=true;
		}
		private void Kereso(string xFile)
		{
			// xs here is a local that hides the marker field.
			string xs,xslash="\r\n",xf;
			// The Ctrl-Z control character, replaced like line breaks.
			Char xcslash='\u001A';
			int i;
			StreamReader xFopen=new StreamReader(File.OpenRead(xFile),System.Text.Encoding.Default);
			xs=xFopen.ReadToEnd();
			xFopen.Close();

			// Line breaks become spaces so the page is one line and multi-word markers can match
			// across them.
			xs=xs.Replace(xslash," ");
			xs=xs.Replace(xcslash.ToString()," ");
			// Shrinks runs of spaces step by step; e.g. seven spaces become two after the first
			// replace and one after the two-space pass.
			xs=xs.Replace("      "," ");
			xs=xs.Replace("     "," ");
			xs=xs.Replace("    "," ");
			xs=xs.Replace("   "," ");
			xs=xs.Replace("  "," ");
			xs=xs.Replace("  "," ");
			// Removes spaces next to tags so the exact tag strings searched later match.
			xs=xs.Replace(" >",">");
			xs=xs.Replace("< ","<");
			xs=xs.Replace("> <","><");
			xs=xs.Replace("<BR> ","<BR>");
			xs=xs.Replace(" <BR>","<BR>");
			xs=xs.Replace("<TD> ","<TD>");
			xs=xs.Replace(" <TD","<TD");
			xs=xs.Replace("<TR> ","<TR>");
			xs=xs.Replace(" <TR","<TR");
			xs=xs.Replace("</TD> ","</TD>");
			xs=xs.Replace(" </TD>","</TD>");
			xs=xs.Replace("</TR> ","</TR>");
			xs=xs.Replace(" </TR>","</TR>");
			// Pages containing "interrupted" skip trimming and are scanned whole.
			if(xs.IndexOf("interrupted")<0)
			{
				xf="<SCRIPT>tableheadvekony3();</SCRIPT>";
				i=xs.IndexOf(xf);
				// Requires the start marker past position 0; setting i to 0 at the end stops the
				// loop after one pass.
				while(i>0)
				{
					i=i+xf.Length;
					xs=xs.Substring(i);
					xf="Background: White;'>";
					i=xs.IndexOf(xf);
					if(i<0) break;
					i=i+xf.Length;
					xs=xs.Substring(i);
					xf="<SCRIPT>tableendvekony3();</SCRIPT>";
					i=xs.IndexOf(xf);
					xf="</TD></TR></TABLE>";
					// If the end marker is missing, i is -1, the length goes negative and trimming
					// stops; otherwise the cut also drops the closing table tags and two
					// characters before the marker.
					if(i-xf.Length-2<0) break;
					xs=xs.Substring(0,i-xf.Length-2);
					xs=xs.Replace(" CLASS=forduloHR","");
					xs=xs.Replace("CLASS=fordulolink ","");
					xs+="<BR>";
					xs+="<hr>&copy <b>Minta Stúdió</b> 1999.<br>";
					i=0;
				}
			}
			KalandGyujto(xs,xFile);
		}

        void KalandGyujto(string Forcsi,string xFile)
        {
            int i=Forcsi.IndexOf(xs);
            while (i >= 0)
            {
                int j;
                rndKaland o;
                o = new rndKaland();
                o.forcsi = xFile.Replace(".\\", "");
                o.koveto = false;
                o.szam = 0;
                o.szem = "";
                o.tvp = 0;
                o.vari = false;

                // Looks for "(" only in the six characters before the marker.
                i = Forcsi.IndexOf("(", i-6,6);
                Forcsi = Forcsi.Substring(i + 1);
                j = Forcsi.IndexOf(".");
                o.szam = int.Parse(Forcsi.Substring(0, j));
                i = Forcsi.IndexOf(")");
                // E.g. "(3. kaland, összköltsége 120 TVP.)" gives number 3, and after the replaces
                // "120 ", which int.Parse accepts as 120.
                xs = Forcsi.Substring(j + 1, i - j - 1);
                xs = xs.Replace(" kaland, összköltsége ", "");
                xs = xs.Replace("TVP.", "");
                o.tvp = int.Parse(xs);
                // Cutting past ")" lets the next search find the following entry.
                Forcsi = Forcsi.Substring(i + 1);
                i = Forcsi.IndexOf("{");

                // A note in braces belongs to this entry only if "{" starts within xl+10
                // characters; its text stops one character before "}".
                if (i < xl+10 && i!=-1)
                {

                    o.szem = Forcsi.Substring(i + 1, Forcsi.IndexOf("}")-i-2);
                    o.szem = o.szem.Replace("Útnak indítod a kutató szemet.", "");
                    o.szem = o.szem.Replace("Megpillantasz vele ", "");
                    o.szem = o.szem.Replace("Nem jelez semmit", "");
                }
                i = Forcsi.IndexOf(xk);
                if (i >= 0 && i < xl)
                    o.koveto = true;
                i = Forcsi.IndexOf(xv);
                if (i >= 0 && i < xl)
                    o.vari = true;

                xs = ". kaland, összköltsége";
                i = Forcsi.IndexOf(xs);
                Kalandok.Add(o);

            }

            i = Forcsi.IndexOf("AKTUÁLIS KÜLDETÉSEID:");
            if (i >= 0)
            {
                // Skips 29 characters from the header start, 8 more than the header itself.
                Forcsi = Forcsi.Substring(i + 29).Trim();
                i = Forcsi.IndexOf(").");
                Forcsi = Forcsi.Substring(0, i);
                string[] xaktivak;
                string xsakt = "Aktivak:";
                xaktivak = Forcsi.Split('#');
                foreach(string xa in xaktivak)
                    if(xa.IndexOf("forduló")>0)
                        xsakt += xa;
                // More than the 8-character prefix means at least one piece containing "forduló"
                // was kept.
                if(xsakt.Length>8)
                {
                    rndKaland o;
                    o = new rndKaland();
                    o.szem = xsakt;
                    o.forcsi = xFile.Replace(".\\", "");
                    o.koveto = false;
                    o.szam = 0;
                    o.tvp = 0;
                    o.vari = false;
                    Kalandok.Add(o);
                }
            }
        }

        /// <summary>
        /// One parsed entry, or with szam 0 a page's active-entry summary; forcsi holds the file
        /// name it came from.
        /// </summary>
        struct rndKaland : IComparable
        {
            public int szam;
            public string forcsi;
            public int tvp;
            public bool koveto;
            public bool vari;
            public string szem;

            public int CompareTo(object obj)
            {
                rndKaland ot = (rndKaland)obj;
                // Comparison of the four-character season prefixes is negated, so later-sorting
                // seasons come first.
                int i=forcsi.Substring(0,4).CompareTo(ot.forcsi.Substring(0,4));
                if (i!=0)
                {
                    return -i;
                } 
                else 
                { 
                    // Within one season, lower cost sorts first; equal costs compare as equal.
                    if(ot.tvp>tvp) 
                    {
                        return -1;
                    } 
			        else 
                    {
				        if(ot.tvp<tvp) 
                        {
				            return 1;
				        } 
                        else 
                        {
					        return 0;
				        }
			        }
                }
            }
        }

	}
}

/*
 * Builds a small about dialog entirely in code: a title label and an OK button that closes the
 * form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CDPM_CFG
{
    /// <summary>
    /// Small about box shown from Help - About.
    /// </summary>
    public class About : Form
    {
        public About()
        {
            Label labelAbout = new Label();
            Button buttonOK = new Button();
            labelAbout.Location = new Point(15, 15);
            labelAbout.Size = new Size(260, 40);
            labelAbout.Text = "CDPM Configurator";
            // X 105 roughly centres the button, which keeps the default 75-pixel width, in the
            // 290-pixel client area: (290 - 75) / 2 ≈ 107.
            buttonOK.Location = new Point(105, 65);
            buttonOK.Text = "OK";
            buttonOK.Click += (sender, e) => Close();
            Controls.Add(labelAbout);
            Controls.Add(buttonOK);
            ClientSize = new Size(290, 100);
            Text = "About CDPM Configurator";
        }
    }
}

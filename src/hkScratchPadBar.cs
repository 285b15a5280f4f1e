using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The bar at the top of a scratch pad: the pad's title and the name of the shown object.
    /// </summary>
    public class hkScratchPadBar : UserControl
    {
        /// <summary>
        /// Shows the title.
        /// </summary>
        private Label m_titleLabel = new Label();

        /// <summary>
        /// Shows the name of the object the pad shows.
        /// </summary>
        public TextBox NameTextBox { get; } = new TextBox();

        /// <summary>
        /// Lays out the title above the name box.
        /// </summary>
        public hkScratchPadBar()
        {
            m_titleLabel.Location = new Point(5, 3);
            m_titleLabel.AutoSize = true;
            m_titleLabel.Font = new Font(Font, FontStyle.Bold);
            NameTextBox.Location = new Point(5, 20);
            NameTextBox.Width = 300;
            Controls.Add(m_titleLabel);
            Controls.Add(NameTextBox);
        }

        /// <summary>
        /// The bar's title.
        /// </summary>
        public string TitleString
        {
            get { return m_titleLabel.Text; }
            set { m_titleLabel.Text = value; }
        }
    }
}

using System.Windows.Forms;

namespace SpecialForm {
    /// <summary>
    /// Dialog showing the progress of reading all areas and their trees.
    /// </summary>
    public class ProgressBarForm : Form {
        ProgressBar areaBar;
        ProgressBar treeBar;

        public ProgressBarForm() {
            Text = "Reading trees";
            ClientSize = new System.Drawing.Size(300, 70);
            areaBar = new ProgressBar();
            areaBar.SetBounds(10, 10, 280, 20);
            areaBar.Maximum = 26;
            areaBar.Step = 1;
            treeBar = new ProgressBar();
            treeBar.SetBounds(10, 40, 280, 20);
            treeBar.Step = 1;
            Controls.Add(areaBar);
            Controls.Add(treeBar);
        }

        /// <summary>
        /// Steps the area bar on and starts the tree bar again for the next area.
        /// </summary>
        /// <param name="number">The number of trees in the area.</param>
        public void increaseArea(int number) {
            areaBar.PerformStep();
            treeBar.Value = 0;
            treeBar.Maximum = number;
            Refresh();
        }

        /// <summary>
        /// Steps the tree bar on, never past its maximum.
        /// </summary>
        public void increaseTree() {
            treeBar.PerformStep();
            Refresh();
        }
    }
}

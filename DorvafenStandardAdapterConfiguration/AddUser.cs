/*
 * Asks for one entity ID; OK closes the dialog with DialogResult.OK only for non-blank text, and
 * the trimmed value stays in the public txtEntityId for the caller to read.
 */
namespace Dorvafen.StandardAdapter.Configuration.UI
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the entity ID of a service provider to add.
    /// </summary>
    public partial class AddUser : Form
    {
        public AddUser()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEntityId.Text.Trim()))
            {
                MessageBox.Show("Please enter an entity ID.", "Service Provider Configuration");
                return;
            }

            // Writes the trimmed text back, so "  sp1 " reaches the caller as "sp1".
            txtEntityId.Text = txtEntityId.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

using System.Drawing;
using System.Windows.Forms;
using Common;

namespace DesignPatternsWizard
{
	/// <summary>
	/// A page of the confirmation tab that shows one file as it will be generated: its template with the arguments substituted.
	/// </summary>
	public class FilePage : TabPage
	{
		public FilePage(ITemplateFile itf, int index)
		{
			var itp = itf.GetAsService<ITemplatePattern>();
			Name = "_filePage" + index;
			TabIndex = index;
			Text = itf.FileItemName;
			Controls.Add(new RichTextBox
			{
				Name = "_richTextBoxFile",
				Dock = DockStyle.Fill,
				ReadOnly = true,
				WordWrap = false,
				Font = new Font(FontFamily.GenericMonospace, 9F),
				Text = Utils.ExecuteArgSubstitution(itf, itp == null ? null : itp.Arguments)
			});
		}
	}
}

/*
 * Resolves patch import conflicts with a stored action. When no choice is remembered and the
 * conflict is between a LayoutGroup and a PersistentLayoutGroup, it shows an ImportFeedbackDialog
 * that is given this provider, then returns whatever Action holds.
 */
using System.Windows;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using SympholightCore;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;


namespace Sympholight.Platform {
	public class PatchImportFeedbackProvider : IUserFeedbackProvider<PatchImportAction> {

		private bool rememberSetting;

		/// <summary>
		/// Starts as Unknown, so a call that shows no dialog before any choice is made returns
		/// Unknown.
		/// </summary>
		private PatchImportAction action = PatchImportAction.Unknown;


		public PatchImportFeedbackProvider() {
		}

		public bool RememberSetting {
			get { return this.rememberSetting; }
			set { this.rememberSetting = value; }
		}

		public PatchImportAction Action {
			get { return this.action; }
			set { this.action = value; }
		}


		public PatchImportAction RequestFeedback(object existingItem, object conflictingItem) {

			// Once RememberSetting is true, no dialog is shown and the stored Action is returned
			// for every conflict.
			if (this.RememberSetting == false) {
				if (existingItem is LayoutGroup && conflictingItem is PersistentLayoutGroup) {

					var importDialog = new ImportFeedbackDialog(this, ((LayoutGroup)existingItem).Name);

					importDialog.ShowDialog();
				}
			}

			return this.Action;
		}
	} // End of PatchImportFeedbackProvider 
}

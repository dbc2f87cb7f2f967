/*
 * Base for settings pages that mirror the shared Config. After imports are set, ApplyConfig runs
 * once and again on each Config.Loaded event; subclasses change settings through UpdateConfig,
 * which saves and reports a failed save in an error dialog.
 */
using System;
using System.ComponentModel.Composition;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.ApplicationServices;

namespace FirstFloor.XamlSpy.Presentation {
	public abstract class SettingsViewModelBase : NotifyPropertyChanged, IPartImportsSatisfiedNotification {
		[Import]
		protected Config Config { get; private set; }

		[Import]
		IDialogService DialogService { get; set; }

		/// <summary>
		/// The isUpdated predicate decides whether anything changes; if it returns false or Config
		/// is null, nothing is updated or saved.
		/// </summary>
		protected void UpdateConfig(Func<Config, bool> isUpdated, Action<Config> update) {
			if (this.Config == null || !isUpdated(this.Config))
				return;

			update(this.Config);

			Exception error;
			if (!this.Config.TrySave(out error))
				DialogService.ShowError(Resources.CouldNotSaveSettings, error);
		}

		public void OnImportsSatisfied() {
			ApplyConfig();
			this.Config.Loaded += OnConfigReloaded;
		}

		public abstract void ApplyConfig();

		void OnConfigReloaded(object sender, EventArgs e) {
			ApplyConfig();
		}
	}
}

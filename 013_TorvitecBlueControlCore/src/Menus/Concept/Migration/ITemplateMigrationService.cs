using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Templating;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Menus.Concept.Migration
{
	/// <summary>
	/// Brings saved template configurations up to a control version. Update targets the most recent
	/// version, while Migrate targets the version that is passed in. CanUpdate with a list is true
	/// when at least one configuration can be updated. Both UpdateAsync overloads are expensive, so
	/// call them off the UI thread and avoid repeated calls for one configuration.
	/// </summary>
	public interface ITemplateMigrationService
	{
		/// <summary>
		/// Determines if the given configuration can be updated.
		/// </summary>
		/// <param name="configuration"></param>
		/// <returns><see langword="True"/> if the configuration can be updated, <see langword="False"/> otherwise.</returns>
		bool CanUpdate(TemplateConfiguration configuration);

		/// <summary>
		/// Determines if any of the given configurations can be migrated.
		/// </summary>
		/// <param name="configurations"></param>
		/// <returns><see langword="True"/> if any of the configurations can be updated, <see langword="False"/> otherwise.</returns>
		bool CanUpdate(IEnumerable<TemplateConfiguration> configurations);

		/// <summary>
		/// Determines if the given configuration needs a migration to match the version.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		bool NeedsMigration(TemplateConfiguration configuration, ControlVersion version);

		/// <summary>
		/// Updates the given configurations to match the most recent version.
		/// </summary>
		/// <remarks>This is a performance intensive, asynchronously operation.</remarks>
		/// <param name="configurations"></param>
		/// <returns>Updated configurations.</returns>
		Task<IEnumerable<TemplateConfiguration>> UpdateAsync(IEnumerable<TemplateConfiguration> configurations);

		/// <summary>
		/// Updates one configuration to match the most recent version.
		/// </summary>
		/// <remarks>This is a performance intensive, asynchronously operation.</remarks>
		/// <param name="configuration"></param>
		/// <returns>Updated configuration.</returns>
		Task<TemplateConfiguration> UpdateAsync(TemplateConfiguration configuration);

		/// <summary>
		/// Migrates a configuration to match the same version.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="version"></param>
		/// <returns>Updated <see cref="TemplateConfiguration"/> with upgrades to match the <paramref name="version"/>.</returns>
		Task<TemplateConfiguration> MigrateAsync(TemplateConfiguration configuration, uint version);

		/// <summary>
		/// Migrates a configuration to match the same version.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="version"></param>
		/// <returns>Updated <see cref="TemplateConfiguration"/> with upgrades to match the <paramref name="version"/>.</returns>
		Task<TemplateConfiguration> MigrateAsync(TemplateConfiguration configuration, ControlVersion version);
	}
}

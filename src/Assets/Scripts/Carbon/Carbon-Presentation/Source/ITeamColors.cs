using Carbon.Attributes;
using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A utility class which associates faction ids with color values.
	/// </summary>
	public interface ITeamColors
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether this ITeamColors provides a meaningful color scheme.
		/// </summary>
		bool TeamColorEnabled { get; }

		/// <summary>
		/// Gets/sets a value indicating whether in-world units should be tinted with their team color.
		/// </summary>
		bool TeamTintColorEnabled { get; set; }

		/// <summary>
		/// Gets the color for a team with an unknown faction id.
		/// </summary>
		Color DefaultColor { get; }

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Get the color associated with the team at the specified faction index (for UI mixing).
		/// </summary>
		/// <param name="teamIndex">The zero-based team index.</param>
		/// <returns>A color value.</returns>
		Color GetUIColorForTeam(int teamIndex);

		/// <summary>
		/// Gets the secondary color associated with the team for the specified faction index.
		/// Secondary colors should be used for in-world effects projected onto unknown units.
		/// </summary>
		/// <param name="teamIndex">The zero-based team index.</param>
		/// <returns>A color value.</returns>
		Color GetSecondaryColorForTeam(int teamIndex);

		/// <summary>
		/// Gets the tint color associated with the team for the specified faction index.
		/// </summary>
		/// <param name="teamIndex">The zero-based team index.</param>
		/// <returns>A color value.</returns>
		/// <remarks>Tint colors should be used for in-world objects.</remarks>
		Color GetTintColorForTeam(int teamIndex);

		/// <summary>
		/// Gets the tint color associated with the team for the specified entity.
		/// </summary>
		/// <param name="entity">The entity whose faction id we want to use to determine its tint color.</param>
		/// <returns>A color value.</returns>
		Color GetTintColorForEntity(Entity<Pres> entity);

		/// <summary>
		/// Enable/disable the team color for this ITeamColors.
		/// </summary>
		/// <param name="teamColorsEnabled">A flag denoting whether team colors are enabled.</param>
		void SetTeamColorEnabled(bool teamColorsEnabled);

		/// <summary>
		/// Gets the faction index for the specified faction id, i.e. the index for this collection's colors collection.
		/// </summary>
		/// <param name="factionId">The faction id to look-up.</param>
		/// <returns>The zero-based faction index.</returns>
		int GetFactionIndexById(Suid factionId);

		#endregion // Methods
	}
}

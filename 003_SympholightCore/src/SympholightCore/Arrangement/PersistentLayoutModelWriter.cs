/*
 * Converts an editable layout model into its saved form. SaveToPersistentModel hands each layout
 * to SavePersistentLayout. That method copies the layout settings, sorts elements into item, image
 * and label lists through the SaveToPersistentElement overloads, and writes one record per group.
 * Group membership is not stored on the groups; each item instead carries a mask string with one
 * character per non-wildcard group.
 */
using System.Collections.Generic;
using System.Text;

using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;

using SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace SympholightCore.Arrangement
{
	public sealed class PersistentLayoutModelWriter : IPersistentModelWriter
	{
		/// <summary>
		/// Stamped on each saved model and returned by GetPersistentModelVersion.
		/// </summary>
		public static int PersistentModelVersion = 6;


		private readonly LayoutModel _layoutModel;

		public PersistentLayoutModelWriter(LayoutModel layoutModel)
		{
			_layoutModel = layoutModel;
		}

		public System.Type GetEditableModelType()
		{
			return (typeof(LayoutModel));
		}

		public System.Type GetPersistentModelType()
		{
			return (typeof(PersistentLayoutModel));
		}

		public int GetPersistentModelVersion()
		{
			return (PersistentModelVersion);
		}

		/// <summary>
		/// Builds a fresh model on each call and keeps the editable model's layout order; no
		/// layouts gives an empty Layouts list.
		/// </summary>
		public IPersistentModel SaveToPersistentModel()
		{
			PersistentLayoutModel plm = new PersistentLayoutModel()
			{
				Version = PersistentModelVersion,
				Layouts = new List<PersistentLayout>()
			};

			for (int i = 0; i < _layoutModel.Layouts.Count; i++)
			{
				Layout layout = _layoutModel.Layouts[i];
				plm.Layouts.Add(SavePersistentLayout(layout));
			}

			return (plm);
		}

		/// <summary>
		/// Elements that are not items, images or labels are skipped without notice.
		/// </summary>
		public static PersistentLayout SavePersistentLayout(Layout layout)
		{
			PersistentLayout pl = new PersistentLayout()
			{
				Name = layout.Name,
				ID = layout.ID,
				Dimensions = layout.Dimensions,

				UseCustomGridCellSize = layout.UseCustomGridCellSize,
				GridCellSizeX = layout.GridCellSizeX,
				GridCellSizeY = layout.GridCellSizeY,

				IsVisible = layout.IsVisible,
				IsLocked = layout.IsLocked,
				Items = new List<PersistentLayoutItem>(),
				Groups = new List<PersistentLayoutGroup>(),
				Images = new List<PersistentImage>(),
				Labels = new List<PersistentLabel>()
			};

			// Maps an element's position in layout.Elements to its position in pl.Items, because
			// group item lists use element positions while masks are indexed by item. Slots for
			// images and labels stay 0. Example: elements [item, label, item] give [0, 0, 1].
			int[] fixtureIndex = new int[layout.Elements.Count];

			for (int k = 0; k < layout.Elements.Count; k++)
			{
				LayoutElement layoutElement = layout.Elements[k];
				if (layoutElement is LayoutItem layoutItem)
				{
					pl.Items.Add(SaveToPersistentElement(layoutItem));

					fixtureIndex[k] = pl.Items.Count - 1;
				}
				else if (layoutElement is LayoutImage layoutImage)
				{
					pl.Images.Add(SaveToPersistentElement(layoutImage));
				}
				else if (layoutElement is LayoutLabel layoutLabel)
				{
					pl.Labels.Add(SaveToPersistentElement(layoutLabel));
				}
			}

			int groupCount = 0;
			for (int i = 0; i < layout.Groups.Count; i++)
			{
				if (layout.Groups[i].IsWildcardGroup == false)
				{
					groupCount++;
				}
			}

			// One mask per saved item, groupCount characters of '-'; with no counted groups the
			// builders stay null and are never used.
			StringBuilder[] groupMembership = new StringBuilder[pl.Items.Count];

			if (groupCount > 0)
			{
				string initString = new string('-', groupCount);

				for (int i = 0; i < groupMembership.Length; i++)
				{
					groupMembership[i] = new StringBuilder(initString, groupCount);
				}
			}

			// rgIndex advances only on non-wildcard groups and picks the mask column. Example:
			// groups [A, wildcard W, B] give A column 0 and B column 1, so an item in A and B gets
			// "XX" and one only in B gets "-X".
			for (int lIndex = 0, rgIndex = 0; lIndex < layout.Groups.Count; lIndex++)
			{
				LayoutGroup group = layout.Groups[lIndex];

				if (!group.IsWildcardGroup && (groupCount > 0))
				{
					for (int i = 0; i < group.Items.Count; i++)
					{
						int elementId = group.Items[i];
						int index = fixtureIndex[elementId];
						groupMembership[index][rgIndex] = 'X';
					}

					rgIndex++;
				}

				// Every group, wildcard or not, is written in order; the function class is kept by
				// name only.
				PersistentLayoutGroup plg = new PersistentLayoutGroup()
				{
					Name = group.Name,
					ID = group.ID,
					FunctionClass = group.FunctionClass.Name,
					IsWildcardGroup = group.IsWildcardGroup,
					IsVisible = group.IsVisible,
					IsLocked = group.IsLocked,
					IsEffectFrameAutoSize = group.IsEffectFrameAutoSize,
					EffectFramePosX = group.EffectFramePosX,
					EffectFramePosY = group.EffectFramePosY,
					EffectFramePosZ = group.EffectFramePosZ,
					EffectFrameSizeX = group.EffectFrameSizeX,
					EffectFrameSizeY = group.EffectFrameSizeY,
					EffectFrameSizeZ = group.EffectFrameSizeZ,
					EffectFrameRotX = group.EffectFrameRotX,
					EffectFrameRotY = group.EffectFrameRotY,
					EffectFrameRotZ = group.EffectFrameRotZ
				};

				pl.Groups.Add(plg);
			}

			// When no non-wildcard group exists, GroupMembership is never assigned.
			if (groupCount > 0)
			{
				for (int i = 0; i < groupMembership.Length; i++)
				{
					pl.Items[i].GroupMembership = groupMembership[i].ToString();
				}
			}

			return (pl);
		}

		/// <summary>
		/// Rotation is renamed on save: RotZ to Pan, RotY to Tilt, RotX to Roll. The device is
		/// stored by ID.
		/// </summary>
		public static PersistentLayoutItem SaveToPersistentElement(LayoutItem layoutItem)
		{
			PersistentLayoutItem p = new PersistentLayoutItem()
			{
				Device = layoutItem.Device.ID,
				PosX = layoutItem.PosX,
				PosY = layoutItem.PosY,
				PosZ = layoutItem.PosZ,
				Pan = layoutItem.RotZ,
				Tilt = layoutItem.RotY,
				Roll = layoutItem.RotX,
				ScaleX = layoutItem.ScaleX,
				ScaleY = layoutItem.ScaleY,
				ScaleZ = layoutItem.ScaleZ,
				Preview = layoutItem.IsVisible,
				Locked = layoutItem.IsLocked
			};

			return (p);
		}

		public static PersistentImage SaveToPersistentElement(LayoutImage layoutImage)
		{
			PersistentImage i = new PersistentImage()
			{
				Id = layoutImage.Id,
				Name = layoutImage.Text,

				PosX = layoutImage.PosX,
				PosY = layoutImage.PosY,
				Width = layoutImage.Width,
				Height = layoutImage.Height,

				Pan = layoutImage.RotZ,
				Tilt = layoutImage.RotY,
				Roll = layoutImage.RotX,

				Comment = layoutImage.Comment,
				ImageData = layoutImage.ImageSource,

				Preview =layoutImage.IsVisible,
				Locked = layoutImage.IsLocked
			};

			return (i);
		}

		/// <summary>
		/// Colors are saved as HTML color strings and font and alignment settings as their ToString
		/// text, so the record holds only plain values.
		/// </summary>
		public static PersistentLabel SaveToPersistentElement(LayoutLabel layoutLabel)
		{
			PersistentLabel l = new PersistentLabel()
			{
				Id = layoutLabel.Id,

				Pan = layoutLabel.RotZ,
				Tilt = layoutLabel.RotY,
				Roll = layoutLabel.RotX,

				BackgroundColor = layoutLabel.BackgroundColor.ToHtmlString(),
				Comment = layoutLabel.Comment,
				Font = layoutLabel.Font,
				FontSize = layoutLabel.FontSize,
				FontStretch = layoutLabel.FontStretch.ToString(),
				FontStyle = layoutLabel.FontStyle.ToString(),
				FontWeight = layoutLabel.FontWeight.ToString(),
				ForegroundColor = layoutLabel.ForegroundColor.ToHtmlString(),

				Height = layoutLabel.Height,
				Width = layoutLabel.Width,
				PosX = layoutLabel.PosX,
				PosY = layoutLabel.PosY,
				PosZ = layoutLabel.PosZ,

				Text = layoutLabel.Text,

				HorizontalAlignment = layoutLabel.HorizontalAlignment.ToString(),
				VerticalAlignment = layoutLabel.VerticalAlignment.ToString(),

				Preview = layoutLabel.IsVisible,
				Locked = layoutLabel.IsLocked
			};

			return (l);
		}

		/// <summary>
		/// Dispatches on the runtime type to the matching overload; other element types yield null.
		/// </summary>
		public static IPersistentLayoutElement SaveToPersistentElement(LayoutElement layoutElement)
		{
			if (layoutElement is LayoutItem layoutItem)
			{
				return (SaveToPersistentElement(layoutItem));
			}
			else if (layoutElement is LayoutImage layoutImage)
			{
				return (SaveToPersistentElement(layoutImage));
			}
			else if (layoutElement is LayoutLabel layoutLabel)
			{
				return (SaveToPersistentElement(layoutLabel));
			}

			return (null);
		}
	}
}

/*
 * Factory for slider content objects, built for ApSlider.Type. Each call returns a new
 * ApSliderImpl, passing ManufacturedType along, and one shared factory is kept in Instance.
 */
using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

namespace A
{
	internal class ApSliderFactory : ContentObjectFactory
	{
		public ApSliderFactory() : base(ApSlider.Type)
		{
		}

		public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
		{
			return new SympholightCore.ActionPad.ApSliderImpl(owner, base.ManufacturedType, id, designTimeObjectIdentificator);
		}

		public static ApSliderFactory Instance = new ApSliderFactory();
	}
}

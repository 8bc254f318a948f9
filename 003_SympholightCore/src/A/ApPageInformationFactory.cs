/*
 * Factory for page information content objects. It is registered for ApPageInformation.Type,
 * builds a new ApPageInformationImpl for each requested id, and keeps one shared instance in the
 * static Instance field.
 */
using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using SympholightCore.ActionPad;

namespace A
{
	internal class ApPageInformationFactory : ContentObjectFactory
	{
		public ApPageInformationFactory() : base(ApPageInformation.Type)
		{
		}

		public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
		{
			return new ApPageInformationImpl(owner, id, designTimeObjectIdentificator);
		}

		public static ApPageInformationFactory Instance = new ApPageInformationFactory();
	}
}

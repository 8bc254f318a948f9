/*
 * Runtime content object for page information. It adds nothing to RuntimeContentObject beyond
 * fixing its type to ApPageInformation.Type.
 */
using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore.ActionPad
{
	public sealed class ApPageInformationImpl : RuntimeContentObject
	{
		public ApPageInformationImpl(RuntimeContent owner, Guid id, object designTimeObjectIdentificator) : base(owner, ApPageInformation.Type, id, designTimeObjectIdentificator)
		{
		}
	}
}

/*
 * Factory tied to ApContent.Type that creates ApContentImpl runtime objects for a given owner, ID
 * and design-time identifier.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore.ActionPad
{
    internal sealed class ApContentFactory : ContentObjectFactory
    {
        public ApContentFactory()
            : base(ApContent.Type)
        {
        }

        /// <summary>
        /// One shared factory instance, created when the class is first used.
        /// </summary>
        public static ApContentFactory Instance = new ApContentFactory();

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, System.Guid id, object designTimeObjectIdentificator)
		{
			return new ApContentImpl(owner, id, designTimeObjectIdentificator);
		}
    }
}

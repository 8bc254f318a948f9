/*
 * Exposes the data-type instance XEK.kq for IndexDescriptionPair values as E.
 */
using Torverex.Base.Data;

namespace A
{
	internal static class CNX
	{
		public static readonly UEK<IndexDescriptionPair> E = XEK.kq;
	}
}

/*
 * Response content for SetValues; it has no fields, so it maps to an empty element.
 */
using System;
namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapSetValuesResponse : SoapBodyContent
{
	public SoapSetValuesResponse() { }
}

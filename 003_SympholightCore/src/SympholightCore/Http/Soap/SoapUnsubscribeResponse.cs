/*
 * Response content for Unsubscribe; with no fields it maps to an empty element.
 */
using System;
namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapUnsubscribeResponse : SoapBodyContent
{
    public SoapUnsubscribeResponse() { }
}

/*
 * Body content for GetKeyDescription, written as an empty element since it has no fields.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetKeyDescriptionRequest : SoapBodyContent
{
    public SoapGetKeyDescriptionRequest() { }
}

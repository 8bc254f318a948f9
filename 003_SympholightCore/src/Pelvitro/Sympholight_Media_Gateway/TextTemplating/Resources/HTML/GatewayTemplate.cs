namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System.CodeDom.Compiler;
using System.IO.Compression;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class GatewayTemplate : ErrorPageTemplateBase
{
    public GatewayTemplate()
    {
    }
    public virtual string TransformText()
    {
        this.Write(@"{
   ""io"":[{
		""bo"":5,
      ""ir"":false,
      ""lid"":2147483649,
      ""nm"":""_New Device"",
      ""rs"":2,
      ""rt"":0,
      ""ty"":2,
      ""ui"":2,
      ""mc"":""b8-27-eb-ff-ff-9a-ea-7a"",
      ""sns"":null,
      ""props"":[{
            ""nm"":""ID"",
            ""bo"":5,
            ""vt"":16,
            ""val"":16
         },{
            ""nm"":""Size"",
            ""bo"":5,
            ""vt"":17,
            ""val"":26
         },{
            ""nm"":""Name"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""default-name""
         },{
            ""nm"":""Model"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""HC-9 (Xi) ""
         },{
            ""nm"":""Port"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""/dev/ttyAMA0""
         },{
            ""nm"":""Protocol"",
            ""bo"":5,
            ""vt"":16,
            ""val"":2
         },{
            ""nm"":""Aux_serial"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""tcp://localhost:50106""
         },{
            ""nm"":""Aux_format"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""WTF"",
            ""bo"":5,
            ""vt"":16,
            ""val"":1
         },{
            ""nm"":""Hardware Topology"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Baud Rate"",
            ""bo"":5,
            ""vt"":0,
            ""val"":9600
         },{
            ""nm"":""Parity"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Stop Bits"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Data Bits"",
            ""bo"":5,
            ""vt"":16,
            ""val"":8
         },{
            ""nm"":""Mark Level"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Address"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Universe"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Offset"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Mapping Set"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Delimiter"",
            ""bo"":5,
            ""vt"":8,
            ""val"":"",""
         },{
            ""nm"":""Floor"",
            ""bo"":5,
            ""vt"":0,
            ""val"":0.0
         },{
            ""nm"":""Ceiling"",
            ""bo"":5,
            ""vt"":0,
            ""val"":100.0
         },{
            ""nm"":""Expr"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Alignment"",
            ""bo"":5,
            ""vt"":16,
            ""val"":1
         },{
            ""nm"":""Channel 0"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""500,700,800,900,1000,550,""
         },{
            ""nm"":""Channel 1"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""660,860""
         },{
            ""nm"":""Channel 2"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""250,500,550,600,""
         },{
            ""nm"":""Channel 3"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""added,this""
         },{
            ""nm"":""Channel 4"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""400,500,1000,1111,2222,3333""
         },{
            ""nm"":""Channel 5"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""boopboop""
         },{
            ""nm"":""Channel 6"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""0""
         },{
            ""nm"":""Channel 7"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 8"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 9"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 10"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 11"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 12"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 13"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 14"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 15"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 16"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 17"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 18"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 19"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 20"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 21"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 22"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 23"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 24"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 25"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 26"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 27"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 28"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 29"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 30"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 31"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 32"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 33"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 34"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 35"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 36"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 37"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 38"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 39"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 40"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 41"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 42"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 43"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 44"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 45"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 46"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 47"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 48"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 49"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 50"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 51"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 52"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 53"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 54"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 55"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 56"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 57"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 58"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 59"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 60"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 61"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 62"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 63"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 64"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 65"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 66"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 67"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 68"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 69"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 70"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 71"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 72"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 73"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 74"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 75"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 76"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 77"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 78"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 79"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 80"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 81"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 82"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 83"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 84"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 85"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 86"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 87"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 88"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 89"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 90"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 91"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 92"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 93"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 94"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 95"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 96"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 97"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 98"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 99"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 100"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 101"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 102"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 103"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 104"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 105"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 106"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 107"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 108"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 109"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 110"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 111"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 112"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 113"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 114"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 115"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 116"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 117"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 118"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 119"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 120"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 121"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 122"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 123"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 124"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 125"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 126"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Channel 127"",
            ""bo"":5,
            ""vt"":8,
            ""val"":""""
         },{
            ""nm"":""Value"",
            ""bo"":5,
            ""vt"":0,
            ""val"":0.0
         },{
            ""nm"":""Value Set"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Low Priority"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Medium Priority"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""High Priority"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         },{
            ""nm"":""Options"",
            ""bo"":5,
            ""vt"":16,
            ""val"":4
         },{
            ""nm"":""Min Interval"",
            ""bo"":5,
            ""vt"":16,
            ""val"":0
         }]
   }
   ]
	}");
        return this.GenerationEnvironment.ToString();
    }
}

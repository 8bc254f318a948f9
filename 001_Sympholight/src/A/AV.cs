/*
 * Builds one fixed WaveEngine mesh entirely from values fetched through OF lookups, with no caller
 * input. A single private instance does the work in QQ. QQ first fills a shared list with 90
 * vertices, each with a position, a normal and a texture coordinate, and uploads them into a
 * vertex buffer. It then builds a 90-entry ushort index buffer and wraps both buffers in a Mesh
 * whose remaining parameters also come from lookups. The lookup arguments form one unbroken run
 * stepping by 4, from 32149 for the first vertex value to 35405 for the last mesh parameter.
 */
namespace A
{
	using WaveEngine.Common.Graphics;
	using WAV = WaveEngine.Common.Graphics.VertexFormats.VertexPositionNormalTexture;
	using Vector3 = WaveEngine.Common.Math.Vector3;
	using Vector2 = WaveEngine.Common.Math.Vector2;
	using System.Collections.Generic;
	/// <summary>
	/// Keeps no finished mesh between calls; its only instance field is the scratch vertex list.
	/// Every IQ or QQ call therefore repeats all 815 lookups (720 for vertices, 90 for indices, 5
	/// for the mesh) and returns a Mesh with newly created buffers.
	/// </summary>
	internal sealed class AV
	{
		/// <summary>
		/// The private constructor leaves the static field below as the only instance, so every
		/// mesh build runs through that one object and its shared list.
		/// </summary>
		private AV(){}

		/// <summary>
		/// Created during type initialization, before IQ can run, so IQ never dereferences a null
		/// instance.
		/// </summary>
		private static readonly AV instance = new AV();

		/// <summary>
		/// Static entry point that forwards to the single instance. Callers receive a fresh Mesh
		/// each time and must keep it if they want to reuse it.
		/// </summary>
		public static WaveEngine.Common.Graphics.Mesh IQ() {
			return instance.QQ();
		}

		/// <summary>
		/// Scratch storage that is non-null only while CreateVertexBuffer runs: it is assigned at
		/// the start and set to null at the end. Because one shared instance owns it, two builds
		/// must not run at the same time, or one would append to or null out the other's list.
		/// </summary>
		private List<WAV> vertices;

		/// <summary>
		/// Each vertex row makes eight lookups, three for position, three for normal and two for
		/// texture coordinate, each argument 4 above the previous. A row therefore spans 32, and
		/// row n (counting from 0) starts at 32149 + 32n. For example, row 1 starts at 32181 and
		/// row 89 starts at 35021 - 32 + 4 = 34997.
		/// </summary>
		private WaveEngine.Common.Graphics.VertexBuffer CreateVertexBuffer() {
			// A new list per build, so leftovers from an earlier call can never leak into this
			// buffer.
			vertices = new List<WAV>();
			// Row 0. The order of these rows fixes each vertex's position in the buffer, and the
			// index buffer refers to vertices only by that position. Inserting, removing or
			// reordering a row changes which vertex every later index points at.
			AddVertex(new Vector3(OF.iqd(32149), OF.iqd(32153), OF.iqd(32157)), new Vector3(OF.iqd(32161), OF.iqd(32165), OF.iqd(32169)), new Vector2(OF.iqd(32173), OF.iqd(32177)));
			AddVertex(new Vector3(OF.iqd(32181), OF.iqd(32185), OF.iqd(32189)), new Vector3(OF.iqd(32193), OF.iqd(32197), OF.iqd(32201)), new Vector2(OF.iqd(32205), OF.iqd(32209)));
			AddVertex(new Vector3(OF.iqd(32213), OF.iqd(32217), OF.iqd(32221)), new Vector3(OF.iqd(32225), OF.iqd(32229), OF.iqd(32233)), new Vector2(OF.iqd(32237), OF.iqd(32241)));
			AddVertex(new Vector3(OF.iqd(32245), OF.iqd(32249), OF.iqd(32253)), new Vector3(OF.iqd(32257), OF.iqd(32261), OF.iqd(32265)), new Vector2(OF.iqd(32269), OF.iqd(32273)));
			AddVertex(new Vector3(OF.iqd(32277), OF.iqd(32281), OF.iqd(32285)), new Vector3(OF.iqd(32289), OF.iqd(32293), OF.iqd(32297)), new Vector2(OF.iqd(32301), OF.iqd(32305)));
			AddVertex(new Vector3(OF.iqd(32309), OF.iqd(32313), OF.iqd(32317)), new Vector3(OF.iqd(32321), OF.iqd(32325), OF.iqd(32329)), new Vector2(OF.iqd(32333), OF.iqd(32337)));
			AddVertex(new Vector3(OF.iqd(32341), OF.iqd(32345), OF.iqd(32349)), new Vector3(OF.iqd(32353), OF.iqd(32357), OF.iqd(32361)), new Vector2(OF.iqd(32365), OF.iqd(32369)));
			AddVertex(new Vector3(OF.iqd(32373), OF.iqd(32377), OF.iqd(32381)), new Vector3(OF.iqd(32385), OF.iqd(32389), OF.iqd(32393)), new Vector2(OF.iqd(32397), OF.iqd(32401)));
			AddVertex(new Vector3(OF.iqd(32405), OF.iqd(32409), OF.iqd(32413)), new Vector3(OF.iqd(32417), OF.iqd(32421), OF.iqd(32425)), new Vector2(OF.iqd(32429), OF.iqd(32433)));
			AddVertex(new Vector3(OF.iqd(32437), OF.iqd(32441), OF.iqd(32445)), new Vector3(OF.iqd(32449), OF.iqd(32453), OF.iqd(32457)), new Vector2(OF.iqd(32461), OF.iqd(32465)));
			AddVertex(new Vector3(OF.iqd(32469), OF.iqd(32473), OF.iqd(32477)), new Vector3(OF.iqd(32481), OF.iqd(32485), OF.iqd(32489)), new Vector2(OF.iqd(32493), OF.iqd(32497)));
			AddVertex(new Vector3(OF.iqd(32501), OF.iqd(32505), OF.iqd(32509)), new Vector3(OF.iqd(32513), OF.iqd(32517), OF.iqd(32521)), new Vector2(OF.iqd(32525), OF.iqd(32529)));
			AddVertex(new Vector3(OF.iqd(32533), OF.iqd(32537), OF.iqd(32541)), new Vector3(OF.iqd(32545), OF.iqd(32549), OF.iqd(32553)), new Vector2(OF.iqd(32557), OF.iqd(32561)));
			AddVertex(new Vector3(OF.iqd(32565), OF.iqd(32569), OF.iqd(32573)), new Vector3(OF.iqd(32577), OF.iqd(32581), OF.iqd(32585)), new Vector2(OF.iqd(32589), OF.iqd(32593)));
			AddVertex(new Vector3(OF.iqd(32597), OF.iqd(32601), OF.iqd(32605)), new Vector3(OF.iqd(32609), OF.iqd(32613), OF.iqd(32617)), new Vector2(OF.iqd(32621), OF.iqd(32625)));
			AddVertex(new Vector3(OF.iqd(32629), OF.iqd(32633), OF.iqd(32637)), new Vector3(OF.iqd(32641), OF.iqd(32645), OF.iqd(32649)), new Vector2(OF.iqd(32653), OF.iqd(32657)));
			AddVertex(new Vector3(OF.iqd(32661), OF.iqd(32665), OF.iqd(32669)), new Vector3(OF.iqd(32673), OF.iqd(32677), OF.iqd(32681)), new Vector2(OF.iqd(32685), OF.iqd(32689)));
			AddVertex(new Vector3(OF.iqd(32693), OF.iqd(32697), OF.iqd(32701)), new Vector3(OF.iqd(32705), OF.iqd(32709), OF.iqd(32713)), new Vector2(OF.iqd(32717), OF.iqd(32721)));
			AddVertex(new Vector3(OF.iqd(32725), OF.iqd(32729), OF.iqd(32733)), new Vector3(OF.iqd(32737), OF.iqd(32741), OF.iqd(32745)), new Vector2(OF.iqd(32749), OF.iqd(32753)));
			AddVertex(new Vector3(OF.iqd(32757), OF.iqd(32761), OF.iqd(32765)), new Vector3(OF.iqd(32769), OF.iqd(32773), OF.iqd(32777)), new Vector2(OF.iqd(32781), OF.iqd(32785)));
			AddVertex(new Vector3(OF.iqd(32789), OF.iqd(32793), OF.iqd(32797)), new Vector3(OF.iqd(32801), OF.iqd(32805), OF.iqd(32809)), new Vector2(OF.iqd(32813), OF.iqd(32817)));
			AddVertex(new Vector3(OF.iqd(32821), OF.iqd(32825), OF.iqd(32829)), new Vector3(OF.iqd(32833), OF.iqd(32837), OF.iqd(32841)), new Vector2(OF.iqd(32845), OF.iqd(32849)));
			AddVertex(new Vector3(OF.iqd(32853), OF.iqd(32857), OF.iqd(32861)), new Vector3(OF.iqd(32865), OF.iqd(32869), OF.iqd(32873)), new Vector2(OF.iqd(32877), OF.iqd(32881)));
			AddVertex(new Vector3(OF.iqd(32885), OF.iqd(32889), OF.iqd(32893)), new Vector3(OF.iqd(32897), OF.iqd(32901), OF.iqd(32905)), new Vector2(OF.iqd(32909), OF.iqd(32913)));
			AddVertex(new Vector3(OF.iqd(32917), OF.iqd(32921), OF.iqd(32925)), new Vector3(OF.iqd(32929), OF.iqd(32933), OF.iqd(32937)), new Vector2(OF.iqd(32941), OF.iqd(32945)));
			AddVertex(new Vector3(OF.iqd(32949), OF.iqd(32953), OF.iqd(32957)), new Vector3(OF.iqd(32961), OF.iqd(32965), OF.iqd(32969)), new Vector2(OF.iqd(32973), OF.iqd(32977)));
			AddVertex(new Vector3(OF.iqd(32981), OF.iqd(32985), OF.iqd(32989)), new Vector3(OF.iqd(32993), OF.iqd(32997), OF.iqd(33001)), new Vector2(OF.iqd(33005), OF.iqd(33009)));
			AddVertex(new Vector3(OF.iqd(33013), OF.iqd(33017), OF.iqd(33021)), new Vector3(OF.iqd(33025), OF.iqd(33029), OF.iqd(33033)), new Vector2(OF.iqd(33037), OF.iqd(33041)));
			AddVertex(new Vector3(OF.iqd(33045), OF.iqd(33049), OF.iqd(33053)), new Vector3(OF.iqd(33057), OF.iqd(33061), OF.iqd(33065)), new Vector2(OF.iqd(33069), OF.iqd(33073)));
			AddVertex(new Vector3(OF.iqd(33077), OF.iqd(33081), OF.iqd(33085)), new Vector3(OF.iqd(33089), OF.iqd(33093), OF.iqd(33097)), new Vector2(OF.iqd(33101), OF.iqd(33105)));
			AddVertex(new Vector3(OF.iqd(33109), OF.iqd(33113), OF.iqd(33117)), new Vector3(OF.iqd(33121), OF.iqd(33125), OF.iqd(33129)), new Vector2(OF.iqd(33133), OF.iqd(33137)));
			AddVertex(new Vector3(OF.iqd(33141), OF.iqd(33145), OF.iqd(33149)), new Vector3(OF.iqd(33153), OF.iqd(33157), OF.iqd(33161)), new Vector2(OF.iqd(33165), OF.iqd(33169)));
			AddVertex(new Vector3(OF.iqd(33173), OF.iqd(33177), OF.iqd(33181)), new Vector3(OF.iqd(33185), OF.iqd(33189), OF.iqd(33193)), new Vector2(OF.iqd(33197), OF.iqd(33201)));
			AddVertex(new Vector3(OF.iqd(33205), OF.iqd(33209), OF.iqd(33213)), new Vector3(OF.iqd(33217), OF.iqd(33221), OF.iqd(33225)), new Vector2(OF.iqd(33229), OF.iqd(33233)));
			AddVertex(new Vector3(OF.iqd(33237), OF.iqd(33241), OF.iqd(33245)), new Vector3(OF.iqd(33249), OF.iqd(33253), OF.iqd(33257)), new Vector2(OF.iqd(33261), OF.iqd(33265)));
			AddVertex(new Vector3(OF.iqd(33269), OF.iqd(33273), OF.iqd(33277)), new Vector3(OF.iqd(33281), OF.iqd(33285), OF.iqd(33289)), new Vector2(OF.iqd(33293), OF.iqd(33297)));
			AddVertex(new Vector3(OF.iqd(33301), OF.iqd(33305), OF.iqd(33309)), new Vector3(OF.iqd(33313), OF.iqd(33317), OF.iqd(33321)), new Vector2(OF.iqd(33325), OF.iqd(33329)));
			AddVertex(new Vector3(OF.iqd(33333), OF.iqd(33337), OF.iqd(33341)), new Vector3(OF.iqd(33345), OF.iqd(33349), OF.iqd(33353)), new Vector2(OF.iqd(33357), OF.iqd(33361)));
			AddVertex(new Vector3(OF.iqd(33365), OF.iqd(33369), OF.iqd(33373)), new Vector3(OF.iqd(33377), OF.iqd(33381), OF.iqd(33385)), new Vector2(OF.iqd(33389), OF.iqd(33393)));
			AddVertex(new Vector3(OF.iqd(33397), OF.iqd(33401), OF.iqd(33405)), new Vector3(OF.iqd(33409), OF.iqd(33413), OF.iqd(33417)), new Vector2(OF.iqd(33421), OF.iqd(33425)));
			AddVertex(new Vector3(OF.iqd(33429), OF.iqd(33433), OF.iqd(33437)), new Vector3(OF.iqd(33441), OF.iqd(33445), OF.iqd(33449)), new Vector2(OF.iqd(33453), OF.iqd(33457)));
			AddVertex(new Vector3(OF.iqd(33461), OF.iqd(33465), OF.iqd(33469)), new Vector3(OF.iqd(33473), OF.iqd(33477), OF.iqd(33481)), new Vector2(OF.iqd(33485), OF.iqd(33489)));
			AddVertex(new Vector3(OF.iqd(33493), OF.iqd(33497), OF.iqd(33501)), new Vector3(OF.iqd(33505), OF.iqd(33509), OF.iqd(33513)), new Vector2(OF.iqd(33517), OF.iqd(33521)));
			AddVertex(new Vector3(OF.iqd(33525), OF.iqd(33529), OF.iqd(33533)), new Vector3(OF.iqd(33537), OF.iqd(33541), OF.iqd(33545)), new Vector2(OF.iqd(33549), OF.iqd(33553)));
			AddVertex(new Vector3(OF.iqd(33557), OF.iqd(33561), OF.iqd(33565)), new Vector3(OF.iqd(33569), OF.iqd(33573), OF.iqd(33577)), new Vector2(OF.iqd(33581), OF.iqd(33585)));
			// Row 45, the midpoint of the run; its first argument is 32149 + 32 × 45 = 33589,
			// which matches the formula above.
			AddVertex(new Vector3(OF.iqd(33589), OF.iqd(33593), OF.iqd(33597)), new Vector3(OF.iqd(33601), OF.iqd(33605), OF.iqd(33609)), new Vector2(OF.iqd(33613), OF.iqd(33617)));
			AddVertex(new Vector3(OF.iqd(33621), OF.iqd(33625), OF.iqd(33629)), new Vector3(OF.iqd(33633), OF.iqd(33637), OF.iqd(33641)), new Vector2(OF.iqd(33645), OF.iqd(33649)));
			AddVertex(new Vector3(OF.iqd(33653), OF.iqd(33657), OF.iqd(33661)), new Vector3(OF.iqd(33665), OF.iqd(33669), OF.iqd(33673)), new Vector2(OF.iqd(33677), OF.iqd(33681)));
			AddVertex(new Vector3(OF.iqd(33685), OF.iqd(33689), OF.iqd(33693)), new Vector3(OF.iqd(33697), OF.iqd(33701), OF.iqd(33705)), new Vector2(OF.iqd(33709), OF.iqd(33713)));
			AddVertex(new Vector3(OF.iqd(33717), OF.iqd(33721), OF.iqd(33725)), new Vector3(OF.iqd(33729), OF.iqd(33733), OF.iqd(33737)), new Vector2(OF.iqd(33741), OF.iqd(33745)));
			AddVertex(new Vector3(OF.iqd(33749), OF.iqd(33753), OF.iqd(33757)), new Vector3(OF.iqd(33761), OF.iqd(33765), OF.iqd(33769)), new Vector2(OF.iqd(33773), OF.iqd(33777)));
			AddVertex(new Vector3(OF.iqd(33781), OF.iqd(33785), OF.iqd(33789)), new Vector3(OF.iqd(33793), OF.iqd(33797), OF.iqd(33801)), new Vector2(OF.iqd(33805), OF.iqd(33809)));
			AddVertex(new Vector3(OF.iqd(33813), OF.iqd(33817), OF.iqd(33821)), new Vector3(OF.iqd(33825), OF.iqd(33829), OF.iqd(33833)), new Vector2(OF.iqd(33837), OF.iqd(33841)));
			AddVertex(new Vector3(OF.iqd(33845), OF.iqd(33849), OF.iqd(33853)), new Vector3(OF.iqd(33857), OF.iqd(33861), OF.iqd(33865)), new Vector2(OF.iqd(33869), OF.iqd(33873)));
			AddVertex(new Vector3(OF.iqd(33877), OF.iqd(33881), OF.iqd(33885)), new Vector3(OF.iqd(33889), OF.iqd(33893), OF.iqd(33897)), new Vector2(OF.iqd(33901), OF.iqd(33905)));
			AddVertex(new Vector3(OF.iqd(33909), OF.iqd(33913), OF.iqd(33917)), new Vector3(OF.iqd(33921), OF.iqd(33925), OF.iqd(33929)), new Vector2(OF.iqd(33933), OF.iqd(33937)));
			AddVertex(new Vector3(OF.iqd(33941), OF.iqd(33945), OF.iqd(33949)), new Vector3(OF.iqd(33953), OF.iqd(33957), OF.iqd(33961)), new Vector2(OF.iqd(33965), OF.iqd(33969)));
			AddVertex(new Vector3(OF.iqd(33973), OF.iqd(33977), OF.iqd(33981)), new Vector3(OF.iqd(33985), OF.iqd(33989), OF.iqd(33993)), new Vector2(OF.iqd(33997), OF.iqd(34001)));
			AddVertex(new Vector3(OF.iqd(34005), OF.iqd(34009), OF.iqd(34013)), new Vector3(OF.iqd(34017), OF.iqd(34021), OF.iqd(34025)), new Vector2(OF.iqd(34029), OF.iqd(34033)));
			AddVertex(new Vector3(OF.iqd(34037), OF.iqd(34041), OF.iqd(34045)), new Vector3(OF.iqd(34049), OF.iqd(34053), OF.iqd(34057)), new Vector2(OF.iqd(34061), OF.iqd(34065)));
			AddVertex(new Vector3(OF.iqd(34069), OF.iqd(34073), OF.iqd(34077)), new Vector3(OF.iqd(34081), OF.iqd(34085), OF.iqd(34089)), new Vector2(OF.iqd(34093), OF.iqd(34097)));
			AddVertex(new Vector3(OF.iqd(34101), OF.iqd(34105), OF.iqd(34109)), new Vector3(OF.iqd(34113), OF.iqd(34117), OF.iqd(34121)), new Vector2(OF.iqd(34125), OF.iqd(34129)));
			AddVertex(new Vector3(OF.iqd(34133), OF.iqd(34137), OF.iqd(34141)), new Vector3(OF.iqd(34145), OF.iqd(34149), OF.iqd(34153)), new Vector2(OF.iqd(34157), OF.iqd(34161)));
			AddVertex(new Vector3(OF.iqd(34165), OF.iqd(34169), OF.iqd(34173)), new Vector3(OF.iqd(34177), OF.iqd(34181), OF.iqd(34185)), new Vector2(OF.iqd(34189), OF.iqd(34193)));
			AddVertex(new Vector3(OF.iqd(34197), OF.iqd(34201), OF.iqd(34205)), new Vector3(OF.iqd(34209), OF.iqd(34213), OF.iqd(34217)), new Vector2(OF.iqd(34221), OF.iqd(34225)));
			AddVertex(new Vector3(OF.iqd(34229), OF.iqd(34233), OF.iqd(34237)), new Vector3(OF.iqd(34241), OF.iqd(34245), OF.iqd(34249)), new Vector2(OF.iqd(34253), OF.iqd(34257)));
			AddVertex(new Vector3(OF.iqd(34261), OF.iqd(34265), OF.iqd(34269)), new Vector3(OF.iqd(34273), OF.iqd(34277), OF.iqd(34281)), new Vector2(OF.iqd(34285), OF.iqd(34289)));
			AddVertex(new Vector3(OF.iqd(34293), OF.iqd(34297), OF.iqd(34301)), new Vector3(OF.iqd(34305), OF.iqd(34309), OF.iqd(34313)), new Vector2(OF.iqd(34317), OF.iqd(34321)));
			AddVertex(new Vector3(OF.iqd(34325), OF.iqd(34329), OF.iqd(34333)), new Vector3(OF.iqd(34337), OF.iqd(34341), OF.iqd(34345)), new Vector2(OF.iqd(34349), OF.iqd(34353)));
			AddVertex(new Vector3(OF.iqd(34357), OF.iqd(34361), OF.iqd(34365)), new Vector3(OF.iqd(34369), OF.iqd(34373), OF.iqd(34377)), new Vector2(OF.iqd(34381), OF.iqd(34385)));
			AddVertex(new Vector3(OF.iqd(34389), OF.iqd(34393), OF.iqd(34397)), new Vector3(OF.iqd(34401), OF.iqd(34405), OF.iqd(34409)), new Vector2(OF.iqd(34413), OF.iqd(34417)));
			AddVertex(new Vector3(OF.iqd(34421), OF.iqd(34425), OF.iqd(34429)), new Vector3(OF.iqd(34433), OF.iqd(34437), OF.iqd(34441)), new Vector2(OF.iqd(34445), OF.iqd(34449)));
			AddVertex(new Vector3(OF.iqd(34453), OF.iqd(34457), OF.iqd(34461)), new Vector3(OF.iqd(34465), OF.iqd(34469), OF.iqd(34473)), new Vector2(OF.iqd(34477), OF.iqd(34481)));
			AddVertex(new Vector3(OF.iqd(34485), OF.iqd(34489), OF.iqd(34493)), new Vector3(OF.iqd(34497), OF.iqd(34501), OF.iqd(34505)), new Vector2(OF.iqd(34509), OF.iqd(34513)));
			AddVertex(new Vector3(OF.iqd(34517), OF.iqd(34521), OF.iqd(34525)), new Vector3(OF.iqd(34529), OF.iqd(34533), OF.iqd(34537)), new Vector2(OF.iqd(34541), OF.iqd(34545)));
			AddVertex(new Vector3(OF.iqd(34549), OF.iqd(34553), OF.iqd(34557)), new Vector3(OF.iqd(34561), OF.iqd(34565), OF.iqd(34569)), new Vector2(OF.iqd(34573), OF.iqd(34577)));
			AddVertex(new Vector3(OF.iqd(34581), OF.iqd(34585), OF.iqd(34589)), new Vector3(OF.iqd(34593), OF.iqd(34597), OF.iqd(34601)), new Vector2(OF.iqd(34605), OF.iqd(34609)));
			AddVertex(new Vector3(OF.iqd(34613), OF.iqd(34617), OF.iqd(34621)), new Vector3(OF.iqd(34625), OF.iqd(34629), OF.iqd(34633)), new Vector2(OF.iqd(34637), OF.iqd(34641)));
			AddVertex(new Vector3(OF.iqd(34645), OF.iqd(34649), OF.iqd(34653)), new Vector3(OF.iqd(34657), OF.iqd(34661), OF.iqd(34665)), new Vector2(OF.iqd(34669), OF.iqd(34673)));
			AddVertex(new Vector3(OF.iqd(34677), OF.iqd(34681), OF.iqd(34685)), new Vector3(OF.iqd(34689), OF.iqd(34693), OF.iqd(34697)), new Vector2(OF.iqd(34701), OF.iqd(34705)));
			AddVertex(new Vector3(OF.iqd(34709), OF.iqd(34713), OF.iqd(34717)), new Vector3(OF.iqd(34721), OF.iqd(34725), OF.iqd(34729)), new Vector2(OF.iqd(34733), OF.iqd(34737)));
			AddVertex(new Vector3(OF.iqd(34741), OF.iqd(34745), OF.iqd(34749)), new Vector3(OF.iqd(34753), OF.iqd(34757), OF.iqd(34761)), new Vector2(OF.iqd(34765), OF.iqd(34769)));
			AddVertex(new Vector3(OF.iqd(34773), OF.iqd(34777), OF.iqd(34781)), new Vector3(OF.iqd(34785), OF.iqd(34789), OF.iqd(34793)), new Vector2(OF.iqd(34797), OF.iqd(34801)));
			AddVertex(new Vector3(OF.iqd(34805), OF.iqd(34809), OF.iqd(34813)), new Vector3(OF.iqd(34817), OF.iqd(34821), OF.iqd(34825)), new Vector2(OF.iqd(34829), OF.iqd(34833)));
			AddVertex(new Vector3(OF.iqd(34837), OF.iqd(34841), OF.iqd(34845)), new Vector3(OF.iqd(34849), OF.iqd(34853), OF.iqd(34857)), new Vector2(OF.iqd(34861), OF.iqd(34865)));
			AddVertex(new Vector3(OF.iqd(34869), OF.iqd(34873), OF.iqd(34877)), new Vector3(OF.iqd(34881), OF.iqd(34885), OF.iqd(34889)), new Vector2(OF.iqd(34893), OF.iqd(34897)));
			AddVertex(new Vector3(OF.iqd(34901), OF.iqd(34905), OF.iqd(34909)), new Vector3(OF.iqd(34913), OF.iqd(34917), OF.iqd(34921)), new Vector2(OF.iqd(34925), OF.iqd(34929)));
			AddVertex(new Vector3(OF.iqd(34933), OF.iqd(34937), OF.iqd(34941)), new Vector3(OF.iqd(34945), OF.iqd(34949), OF.iqd(34953)), new Vector2(OF.iqd(34957), OF.iqd(34961)));
			AddVertex(new Vector3(OF.iqd(34965), OF.iqd(34969), OF.iqd(34973)), new Vector3(OF.iqd(34977), OF.iqd(34981), OF.iqd(34985)), new Vector2(OF.iqd(34989), OF.iqd(34993)));
			// Row 89, the last of 90. Its final texture lookup uses 35025, and the run continues
			// at 35029 with the first index lookup.
			AddVertex(new Vector3(OF.iqd(34997), OF.iqd(35001), OF.iqd(35005)), new Vector3(OF.iqd(35009), OF.iqd(35013), OF.iqd(35017)), new Vector2(OF.iqd(35021), OF.iqd(35025)));

			// The buffer is declared with the struct's own VertexFormat, so its layout matches the
			// position, normal and texture fields stored in each element.
			WaveEngine.Common.Graphics.VertexBuffer result = new WaveEngine.Common.Graphics.VertexBuffer(WAV.VertexFormat);
			// ToArray copies the 90 entries into a new array. Clearing the list afterwards
			// therefore cannot change the array handed to SetData, and the count argument equals
			// that array's length.
			result.SetData(vertices.ToArray(), vertices.Count);
			// Emptying the list before dropping it releases the scratch entries once they have
			// been handed to the buffer.
			vertices.Clear();
			// Returns the instance to its idle state. From here until the next build, AddVertex
			// would throw a NullReferenceException, because the list no longer exists.
			vertices = null;
			return result;
		}

		/// <summary>
		/// Valid only inside CreateVertexBuffer, after the list has been created and before it is
		/// set to null; it has no null check of its own.
		/// </summary>
		private void AddVertex(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
		{
			// Arguments go to the WAV constructor in the order position, normal, texture
			// coordinate, which is the same order each row above supplies them in.
			vertices.Add(new WAV(position, normal, textureCoordinate));
		}

		/// <summary>
		/// Static because it touches no instance state; unlike the vertex path, it needs no shared
		/// list. It makes 90 lookups in order, from 35029 to 35385 in steps of 4: (35385 − 35029) /
		/// 4 + 1 = 90. Each value becomes one 16-bit index.
		/// </summary>
		private static IndexBuffer CreateIndexBuffer() {
			// Each cast to ushort keeps only the low 16 bits, so a lookup of 65536 would become 0.
			// To address a real vertex, every index must be below the vertex count of 90. Wrapping
			// the literal array in a List and calling ToArray yields a new array with the same 90
			// values in the same order.
			return new IndexBuffer(new List<ushort>(new []{(ushort)OF.IQ(35029), (ushort)OF.IQ(35033), (ushort)OF.IQ(35037), (ushort)OF.IQ(35041), (ushort)OF.IQ(35045), (ushort)OF.IQ(35049), (ushort)OF.IQ(35053), (ushort)OF.IQ(35057), (ushort)OF.IQ(35061), (ushort)OF.IQ(35065), (ushort)OF.IQ(35069), (ushort)OF.IQ(35073), (ushort)OF.IQ(35077), (ushort)OF.IQ(35081), (ushort)OF.IQ(35085), (ushort)OF.IQ(35089), (ushort)OF.IQ(35093), (ushort)OF.IQ(35097), (ushort)OF.IQ(35101), (ushort)OF.IQ(35105), (ushort)OF.IQ(35109), (ushort)OF.IQ(35113), (ushort)OF.IQ(35117), (ushort)OF.IQ(35121), (ushort)OF.IQ(35125), (ushort)OF.IQ(35129), (ushort)OF.IQ(35133), (ushort)OF.IQ(35137), (ushort)OF.IQ(35141), (ushort)OF.IQ(35145), (ushort)OF.IQ(35149), (ushort)OF.IQ(35153), (ushort)OF.IQ(35157), (ushort)OF.IQ(35161), (ushort)OF.IQ(35165), (ushort)OF.IQ(35169), (ushort)OF.IQ(35173), (ushort)OF.IQ(35177), (ushort)OF.IQ(35181), (ushort)OF.IQ(35185), (ushort)OF.IQ(35189), (ushort)OF.IQ(35193), (ushort)OF.IQ(35197), (ushort)OF.IQ(35201), (ushort)OF.IQ(35205), (ushort)OF.IQ(35209), (ushort)OF.IQ(35213), (ushort)OF.IQ(35217), (ushort)OF.IQ(35221), (ushort)OF.IQ(35225), (ushort)OF.IQ(35229), (ushort)OF.IQ(35233), (ushort)OF.IQ(35237), (ushort)OF.IQ(35241), (ushort)OF.IQ(35245), (ushort)OF.IQ(35249), (ushort)OF.IQ(35253), (ushort)OF.IQ(35257), (ushort)OF.IQ(35261), (ushort)OF.IQ(35265), (ushort)OF.IQ(35269), (ushort)OF.IQ(35273), (ushort)OF.IQ(35277), (ushort)OF.IQ(35281), (ushort)OF.IQ(35285), (ushort)OF.IQ(35289), (ushort)OF.IQ(35293), (ushort)OF.IQ(35297), (ushort)OF.IQ(35301), (ushort)OF.IQ(35305), (ushort)OF.IQ(35309), (ushort)OF.IQ(35313), (ushort)OF.IQ(35317), (ushort)OF.IQ(35321), (ushort)OF.IQ(35325), (ushort)OF.IQ(35329), (ushort)OF.IQ(35333), (ushort)OF.IQ(35337), (ushort)OF.IQ(35341), (ushort)OF.IQ(35345), (ushort)OF.IQ(35349), (ushort)OF.IQ(35353), (ushort)OF.IQ(35357), (ushort)OF.IQ(35361), (ushort)OF.IQ(35365), (ushort)OF.IQ(35369), (ushort)OF.IQ(35373), (ushort)OF.IQ(35377), (ushort)OF.IQ(35381), (ushort)OF.IQ(35385)}).ToArray());
		}

		/// <summary>
		/// Public and callable directly on the instance, but the shared list means it carries the
		/// same rule as IQ: calls must not overlap.
		/// </summary>
		public WaveEngine.Common.Graphics.Mesh QQ() {
			// Builds the vertex buffer first. That fills and then releases the shared list before
			// the index lookups begin, so the two steps never hold scratch data at the same time.
			WaveEngine.Common.Graphics.VertexBuffer vertexBuffer = CreateVertexBuffer();
			// Independent of the vertex buffer's contents. The two buffers are tied together only
			// by the rule that each index stays below the vertex count.
			IndexBuffer indexBuffer = CreateIndexBuffer();
			// The vertex count is read back from the buffer (90 here). The primitive count is
			// IndexCount divided by a looked-up divisor using integer division, so any remainder
			// is dropped: a divisor of 7 would give 90 / 7 = 12 primitives and leave 6 indices
			// unused. A divisor of zero would throw a DivideByZeroException. The primitive type is
			// cast straight from a lookup result.
			return new WaveEngine.Common.Graphics.Mesh(OF.IQ(35389), vertexBuffer.VertexCount, OF.IQ(35393), indexBuffer.IndexCount / OF.IQ(35397), vertexBuffer, indexBuffer, (PrimitiveType)OF.IQ(35401), OF.IQ(35405));
		}
	}
}

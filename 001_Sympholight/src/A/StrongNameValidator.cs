/*
 * Checks at run time that the executing assembly's public key token and strong-name signature hold
 * up, and throws an exception when they don't. Validate chooses a path from
 * Environment.Version.Major compared with an OF.IQ value and from IsMonoRuntime. One path runs the
 * nested verifier. It first compares an embedded Base64 token byte by byte with the assembly's
 * public key token, then asks the native CLR hosting interfaces to verify the signature of the
 * assembly file on disk. The other path passes the same text to IQ. The verifier's COM interface
 * ids are built once in its static constructor and reused by every call.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;

namespace A
{
	internal sealed partial class StrongNameValidator
	{
		/// <summary>
		/// Direct mscoree.dll import of the signature check; both flags are marshalled as a single
		/// byte, matching the native BOOLEAN parameters.
		/// </summary>
		[DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", CharSet = CharSet.Unicode)]
		internal extern static bool StrongNameSignatureVerificationEx(string filePath, [MarshalAs(UnmanagedType.U1)] bool forceVerification, [MarshalAs(UnmanagedType.U1)] ref bool wasVerified);

		private static bool IsMonoRuntime()
		{
			// Type.GetType finds "Mono.Runtime" only when running on Mono; the found/not-found
			// result becomes 1 or 0 and is compared with an OF.IQ value.
			return (Type.GetType("Mono.Runtime") == null ? 1 : 0) == OF.IQ(101783);
		}

		internal static void Validate()
		{
			// Expected public key token in Base64, handed unchanged to whichever check runs below.
			string text = "Y8a3yRTVpAM=";
			if (Environment.Version.Major >= OF.IQ(101787) && !StrongNameValidator.IsMonoRuntime())
			{
				StrongNameValidator.StrongNameApiVerifier.Verify(text);
			}
			else
			{
				IQ(text);
			}
		}

		/// <summary>
		/// Runs the managed token comparison and the native signature check, and turns every
		/// failure into a single exception from Verify.
		/// </summary>
		private sealed class StrongNameApiVerifier
		{
			/// <summary>
			/// The five Guid fields stay empty until the static constructor fills them, so they are
			/// set before Verify or VerifyViaApi can pass them by ref.
			/// </summary>
			private static Guid strongNameClassId;

			private static Guid strongNameInterfaceId;

			private static Guid metaHostClassId;

			private static Guid metaHostInterfaceId;

			private static Guid runtimeInfoInterfaceId;

			/// <summary>
			/// Returns an HRESULT, where 0 means success; on success the instance pointer receives
			/// the requested interface.
			/// </summary>
			[DllImport("mscoree.dll", EntryPoint = "CLRCreateInstance")]
			private static extern int CLRCreateInstance(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);

			/// <summary>
			/// Any exception raised inside the try is caught and kept, so a caller sees only the
			/// combined exception thrown at the end, whose message includes the inner cause.
			/// </summary>
			internal static void Verify(string expectedToken)
			{
				bool verified = (byte)OF.IQ(101851) != 0;
				Exception ex = null;
				try
				{
					// The token comparison runs only for a non-null token longer than an OF.IQ
					// value; otherwise only the signature check below runs.
					if (expectedToken != null && expectedToken.Length > OF.IQ(101855))
					{
						// Malformed Base64 throws FormatException, which the catch below records
						// like any other failure.
						byte[] array = Convert.FromBase64String(expectedToken);
						if (array != null)
						{
							byte[] publicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
							// Indices come from the embedded array, so a shorter or missing
							// assembly token throws an indexing or null exception that is caught
							// below.
							for (int i = OF.IQ(101859); i < array.Length; i += OF.IQ(101863))
							{
								if (array[i] != publicKeyToken[i])
								{
									throw new Exception("Public Key mistmatch");
								}
							}
						}
					}
					// Location is an empty string for an assembly loaded from bytes, so there is
					// no file to verify; verified then takes an OF.IQ value instead.
					string location = Assembly.GetExecutingAssembly().Location;
					if (location == null || location.Length == 0)
					{
						verified = (byte)OF.IQ(101867) != 0;
					}
					else
					{
						verified = StrongNameApiVerifier.VerifyViaApi(location);
						if (!verified)
						{
							throw new Exception("Verification via API failed.");
						}
					}
				}
				catch (Exception ex2)
				{
					ex = ex2;
				}
				// After a caught exception, verified still holds whatever it held when the throw
				// happened, so that value alone decides whether the error surfaces.
				if (!verified)
				{
					string text = "Strong name validation for the assembly '" + Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
					if (ex != null)
					{
						text += ex.Message;
					}
					throw new Exception(text);
				}
			}

			/// <summary>
			/// Walks the hosting chain: metahost, then runtime info for the current version, then
			/// the strong-name interface. Each step needs HRESULT 0 and a non-zero pointer, or the
			/// method falls through to the final return.
			/// </summary>
			private static bool VerifyViaApi(string filePath)
			{
				StrongNameApiVerifier.ICLRMetaHost metaHost = null;
				StrongNameApiVerifier.ICLRRuntimeInfo runtimeInfo = null;
				StrongNameApiVerifier.ICLRStrongName strongName = null;
				try
				{
					IntPtr intPtr = IntPtr.Zero;
					int num = StrongNameApiVerifier.CLRCreateInstance(ref StrongNameApiVerifier.metaHostClassId, ref StrongNameApiVerifier.metaHostInterfaceId, ref intPtr);
					if (num == 0 && intPtr != IntPtr.Zero)
					{
						metaHost = (Marshal.GetObjectForIUnknown(intPtr) as StrongNameApiVerifier.ICLRMetaHost);
						// GetObjectForIUnknown gives the wrapper its own reference, so the raw
						// pointer is released at once to keep the count balanced.
						Marshal.Release(intPtr);
						string text = Environment.Version.ToString();
						// Builds the runtime name for GetRuntime: "v" plus the version text from
						// an OF.IQ start index up to the last occurrence of an OF.IQ character.
						text = "v" + text.Substring(OF.IQ(101871), text.LastIndexOf((char)OF.IQ(101875)));
						intPtr = IntPtr.Zero;
						num = metaHost.GetRuntime(text, ref StrongNameApiVerifier.runtimeInfoInterfaceId, out intPtr);
						if (num == 0 && intPtr != IntPtr.Zero)
						{
							runtimeInfo = (Marshal.GetObjectForIUnknown(intPtr) as StrongNameApiVerifier.ICLRRuntimeInfo);
							Marshal.Release(intPtr);
							intPtr = IntPtr.Zero;
							num = runtimeInfo.GetInterface(ref StrongNameApiVerifier.strongNameClassId, ref StrongNameApiVerifier.strongNameInterfaceId, ref intPtr);
							if (num == 0 && intPtr != IntPtr.Zero)
							{
								strongName = (Marshal.GetObjectForIUnknown(intPtr) as StrongNameApiVerifier.ICLRStrongName);
								Marshal.Release(intPtr);
								byte wasVerified = (byte)OF.IQ(101879);
								num = strongName.StrongNameSignatureVerificationEx(filePath, (byte)OF.IQ(101883), ref wasVerified);
								// A failing HRESULT yields the OF.IQ(101895) result; otherwise the
								// outcome comes from comparing wasVerified with OF.IQ values.
								return (num != 0 ? OF.IQ(101895) : ((wasVerified == OF.IQ(101887) ? 1 : 0) == OF.IQ(101891) ? 1 : 0)) != 0;
							}
						}
					}
				}
				finally
				{
					// The wrappers are released in reverse order of creation, and this runs on the
					// success return as well as on exceptions.
					if (strongName != null)
					{
						Marshal.ReleaseComObject(strongName);
						strongName = null;
					}
					if (runtimeInfo != null)
					{
						Marshal.ReleaseComObject(runtimeInfo);
						runtimeInfo = null;
					}
					if (metaHost != null)
					{
						Marshal.ReleaseComObject(metaHost);
						metaHost = null;
					}
				}
				// Reached only when some step of the chain returned a non-zero HRESULT or a null
				// pointer.
				return OF.IQ(101899) != 0;
			}

			/// <summary>
			/// Runs once, before the first use of the class, assembling each Guid from OF.IQ parts.
			/// </summary>
			static StrongNameApiVerifier()
			{
				StrongNameApiVerifier.strongNameClassId = new Guid((uint)OF.IQ(101903), (ushort)OF.IQ(101907), (ushort)OF.IQ(101911), (byte)OF.IQ(101915), (byte)OF.IQ(101919), (byte)OF.IQ(101923), (byte)OF.IQ(101927), (byte)OF.IQ(101931), (byte)OF.IQ(101935), (byte)OF.IQ(101939), (byte)OF.IQ(101943));
				StrongNameApiVerifier.strongNameInterfaceId = new Guid((uint)OF.IQ(101947), (ushort)OF.IQ(101951), (ushort)OF.IQ(101955), (byte)OF.IQ(101959), (byte)OF.IQ(101963), (byte)OF.IQ(101967), (byte)OF.IQ(101971), (byte)OF.IQ(101975), (byte)OF.IQ(101979), (byte)OF.IQ(101983), (byte)OF.IQ(101987));
				StrongNameApiVerifier.metaHostClassId = new Guid((uint)OF.IQ(101991), (ushort)OF.IQ(101995), (ushort)OF.IQ(101999), (byte)OF.IQ(102003), (byte)OF.IQ(102007), (byte)OF.IQ(102011), (byte)OF.IQ(102015), (byte)OF.IQ(102019), (byte)OF.IQ(102023), (byte)OF.IQ(102027), (byte)OF.IQ(102031));
				StrongNameApiVerifier.metaHostInterfaceId = new Guid((uint)OF.IQ(102035), (ushort)OF.IQ(102039), (ushort)OF.IQ(102043), (byte)OF.IQ(102047), (byte)OF.IQ(102051), (byte)OF.IQ(102055), (byte)OF.IQ(102059), (byte)OF.IQ(102063), (byte)OF.IQ(102067), (byte)OF.IQ(102071), (byte)OF.IQ(102075));
				StrongNameApiVerifier.runtimeInfoInterfaceId = new Guid((uint)OF.IQ(102079), (ushort)OF.IQ(102083), (ushort)OF.IQ(102087), (byte)OF.IQ(102091), (byte)OF.IQ(102095), (byte)OF.IQ(102099), (byte)OF.IQ(102103), (byte)OF.IQ(102107), (byte)OF.IQ(102111), (byte)OF.IQ(102115), (byte)OF.IQ(102119));
			}

			/// <summary>
			/// COM calls go through vtable slots in declaration order, so these parameterless
			/// members only hold positions. Reordering or removing any of them shifts
			/// StrongNameSignatureVerificationEx to the wrong slot.
			/// </summary>
			[ComImport]
			[Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
			[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
			private interface ICLRStrongName
			{
				[PreserveSig]
				int GetHashFromAssemblyFile();

				[PreserveSig]
				int GetHashFromAssemblyFileW();

				[PreserveSig]
				int GetHashFromBlob();

				[PreserveSig]
				int GetHashFromFile();

				[PreserveSig]
				int GetHashFromFileW();

				[PreserveSig]
				int GetHashFromHandle();

				[PreserveSig]
				int StrongNameCompareAssemblies();

				[PreserveSig]
				int StrongNameFreeBuffer();

				[PreserveSig]
				int StrongNameGetBlob();

				[PreserveSig]
				int StrongNameGetBlobFromImage();

				[PreserveSig]
				int StrongNameGetPublicKey();

				[PreserveSig]
				int StrongNameHashSize();

				[PreserveSig]
				int StrongNameKeyDelete();

				[PreserveSig]
				int StrongNameKeyGen();

				[PreserveSig]
				int StrongNameKeyGenEx();

				[PreserveSig]
				int StrongNameKeyInstall();

				[PreserveSig]
				int StrongNameSignatureGeneration();

				[PreserveSig]
				int StrongNameSignatureGenerationEx();

				[PreserveSig]
				int StrongNameSignatureSize();

				[PreserveSig]
				int StrongNameSignatureVerification();

				/// <summary>
				/// Returns an HRESULT; wasVerified reports through a byte whether the check was
				/// actually carried out.
				/// </summary>
				[PreserveSig]
				int StrongNameSignatureVerificationEx(string filePath, byte forceVerification, ref byte wasVerified);

				[PreserveSig]
				int StrongNameSignatureVerificationFromImage();

				[PreserveSig]
				int StrongNameTokenFromAssembly();

				[PreserveSig]
				int StrongNameTokenFromAssemblyEx();

				[PreserveSig]
				int StrongNameTokenFromPublicKey();
			}

			[ComImport]
			[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
			[Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
			private interface ICLRRuntimeInfo
			{
				[PreserveSig]
				int GetVersionString();

				[PreserveSig]
				int GetRuntimeDirectory();

				[PreserveSig]
				int IsLoaded();

				[PreserveSig]
				int LoadErrorString();

				[PreserveSig]
				int LoadLibrary();

				[PreserveSig]
				int GetProcAddress();

				/// <summary>
				/// Slot kept in order like the others; this is the one call used here, producing
				/// the strong-name interface pointer.
				/// </summary>
				[PreserveSig]
				int GetInterface(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);

				[PreserveSig]
				int IsLoadable();

				[PreserveSig]
				int SetDefaultStartupFlags();

				[PreserveSig]
				int GetDefaultStartupFlags();

				[PreserveSig]
				int BindAsLegacyV2Runtime();

				[PreserveSig]
				int IsStarted();
			}

			[ComImport]
			[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
			[Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
			private interface ICLRMetaHost
			{
				/// <summary>
				/// The version string must name an installed runtime, such as the "v"-prefixed text
				/// built in VerifyViaApi.
				/// </summary>
				[PreserveSig]
				int GetRuntime(string version, ref Guid interfaceId, out IntPtr runtime);

				[PreserveSig]
				int GetVersionFromFile(string filePath, StringBuilder buffer, ref uint bufferLength);

				[PreserveSig]
				int EnumerateInstalledRuntimes();

				[PreserveSig]
				int EnumerateLoadedRuntimes();

				[PreserveSig]
				int RequestRuntimeLoaded();

				[PreserveSig]
				int QueryLegacyV2RuntimeBinding();

				[PreserveSig]
				int ExitProcess();
			}
		}
	}
}

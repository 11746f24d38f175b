namespace A
{
	internal partial class StrongNameValidator
	{
		/// <summary>
		/// Both flags are marshalled as one byte (U1) because the native function takes one-byte
		/// BOOLEAN values, not four-byte Win32 BOOL values.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		internal static extern bool StrongNameSignatureVerificationEx(string filePath, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool forceVerification, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] ref bool wasVerified);

		public StrongNameValidator()
		{
		}

		/// <summary>
		/// Type.GetType returns null when the type is absent, so the result rests only on whether
		/// "Mono.Runtime" resolves in this process.
		/// </summary>
		private static bool IsRunningOnMono()
		{
			return (global::System.Type.GetType("Mono.Runtime") == null ? 1 : 0) == IntegerConstants.Get(98033);
		}

		/// <summary>
		/// Runtimes at or above the table threshold that are not Mono go through the CLR hosting
		/// interfaces; all others take the legacy path. Both get the same base64 token text.
		/// </summary>
		internal static void Verify()
		{
			string a = "mv2nAYmklJc=";
			int num = global::System.Environment.Version.Major;
			if (num >= IntegerConstants.Get(98037) && !IsRunningOnMono())
			{
				ClrHostVerifier.Verify(a);
			}
			else
			{
				VerifyWithLegacyApi(a);
			}
		}

		private class ClrHostVerifier
		{
			/// <summary>
			/// These GUIDs are not readonly because they are passed by ref to COM calls. They are
			/// built from table constants at type initialisation, so changing a constant changes
			/// which class or interface is requested.
			/// </summary>
			private static global::System.Guid StrongNameClsid = new global::System.Guid((uint)IntegerConstants.Get(98125), (ushort)IntegerConstants.Get(98129), (ushort)IntegerConstants.Get(98133), (byte)IntegerConstants.Get(98137), (byte)IntegerConstants.Get(98141), (byte)IntegerConstants.Get(98145), (byte)IntegerConstants.Get(98149), (byte)IntegerConstants.Get(98153), (byte)IntegerConstants.Get(98157), (byte)IntegerConstants.Get(98161), (byte)IntegerConstants.Get(98165));

			private static global::System.Guid StrongNameIid = new global::System.Guid((uint)IntegerConstants.Get(98169), (ushort)IntegerConstants.Get(98173), (ushort)IntegerConstants.Get(98177), (byte)IntegerConstants.Get(98181), (byte)IntegerConstants.Get(98185), (byte)IntegerConstants.Get(98189), (byte)IntegerConstants.Get(98193), (byte)IntegerConstants.Get(98197), (byte)IntegerConstants.Get(98201), (byte)IntegerConstants.Get(98205), (byte)IntegerConstants.Get(98209));

			private static global::System.Guid ClrMetaHostClsid = new global::System.Guid((uint)IntegerConstants.Get(98213), (ushort)IntegerConstants.Get(98217), (ushort)IntegerConstants.Get(98221), (byte)IntegerConstants.Get(98225), (byte)IntegerConstants.Get(98229), (byte)IntegerConstants.Get(98233), (byte)IntegerConstants.Get(98237), (byte)IntegerConstants.Get(98241), (byte)IntegerConstants.Get(98245), (byte)IntegerConstants.Get(98249), (byte)IntegerConstants.Get(98253));

			private static global::System.Guid ClrMetaHostIid = new global::System.Guid((uint)IntegerConstants.Get(98257), (ushort)IntegerConstants.Get(98261), (ushort)IntegerConstants.Get(98265), (byte)IntegerConstants.Get(98269), (byte)IntegerConstants.Get(98273), (byte)IntegerConstants.Get(98277), (byte)IntegerConstants.Get(98281), (byte)IntegerConstants.Get(98285), (byte)IntegerConstants.Get(98289), (byte)IntegerConstants.Get(98293), (byte)IntegerConstants.Get(98297));

			private static global::System.Guid RuntimeInfoIid = new global::System.Guid((uint)IntegerConstants.Get(98301), (ushort)IntegerConstants.Get(98305), (ushort)IntegerConstants.Get(98309), (byte)IntegerConstants.Get(98313), (byte)IntegerConstants.Get(98317), (byte)IntegerConstants.Get(98321), (byte)IntegerConstants.Get(98325), (byte)IntegerConstants.Get(98329), (byte)IntegerConstants.Get(98333), (byte)IntegerConstants.Get(98337), (byte)IntegerConstants.Get(98341));

			[global::System.Runtime.InteropServices.DllImport("mscoree.dll", EntryPoint = "CLRCreateInstance")]
			private static extern int CLRCreateInstance(ref global::System.Guid clsid, ref global::System.Guid riid, ref global::System.IntPtr instance);

			public ClrHostVerifier()
			{
			}

			/// <summary>
			/// Every failure, whether a thrown exception or a false result, ends in one exception.
			/// Its message names the executing assembly and adds the inner message when there is
			/// one.
			/// </summary>
			internal static void Verify(string expectedToken)
			{
				// If anything throws before flag is reassigned, the final outcome rests on this
				// initial value alone.
				bool flag = IntegerConstants.Get(98073) != 0;
				global::System.Exception ex = null;
				try
				{
					// The token comparison runs only when the text is longer than the table
					// threshold. FromBase64String throws on malformed text, and the catch below
					// records that like a mismatch.
					if (expectedToken != null && expectedToken.Length > IntegerConstants.Get(98077))
					{
						byte[] array = global::System.Convert.FromBase64String(expectedToken);
						if (array != null)
						{
							byte[] publicKeyToken = global::System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
							// The start index and the stride come from the table, so not every
							// byte is necessarily compared. If the assembly's token is shorter
							// than the decoded bytes, indexing throws and the failure is caught
							// like a mismatch.
							for (int i = IntegerConstants.Get(98081); i < array.Length; i += IntegerConstants.Get(98085))
							{
								if (array[i] != publicKeyToken[i])
								{
									throw new global::System.Exception("Public Key mistmatch");
								}
							}
						}
					}
					string location = global::System.Reflection.Assembly.GetExecutingAssembly().Location;
					// Assemblies loaded from a byte array have an empty Location. There is no file
					// to check then, so flag is set from a constant instead.
					if (location == null || location.Length == 0)
					{
						flag = IntegerConstants.Get(98089) != 0;
					}
					else
					{
						flag = VerifyAssemblyFile(location);
						if (!flag)
						{
							throw new global::System.Exception("Verification via API failed.");
						}
					}
				}
				catch (global::System.Exception ex2)
				{
					ex = ex2;
				}
				// The exception captured above is kept only for its message. It is not rethrown
				// itself.
				if (!flag)
				{
					string text = "Strong name validation for the assembly '" + global::System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
					if (ex != null)
					{
						text += ex.Message;
					}
					throw new global::System.Exception(text);
				}
			}

			/// <summary>
			/// Walks meta host, then runtime info, then the strong-name interface. Each step goes
			/// on only when the HRESULT is 0 and the returned pointer is non-null. Any step that
			/// stops falls through to the constant return at the end.
			/// </summary>
			private static bool VerifyAssemblyFile(string assemblyPath)
			{
				ICLRMetaHost metaHost = null;
				ICLRRuntimeInfo runtimeInfo = null;
				ICLRStrongName strongName = null;
				try
				{
					global::System.IntPtr pointer = global::System.IntPtr.Zero;
					int num = CLRCreateInstance(ref ClrMetaHostClsid, ref ClrMetaHostIid, ref pointer);
					if (num == 0)
					{
						if (pointer != global::System.IntPtr.Zero)
						{
							// The runtime callable wrapper takes its own reference, so the raw
							// pointer is released at once. The wrapper is released in the finally
							// block.
							metaHost = global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(pointer) as ICLRMetaHost;
							int num2 = global::System.Runtime.InteropServices.Marshal.Release(pointer);
							string text = global::System.Environment.Version.ToString();
							// The string is cut from a table start offset up to the last
							// occurrence of a table character, then prefixed with "v" for
							// GetRuntime. Substring's second argument is a length, so it matches
							// that end index only when the start is zero.
							text = "v" + text.Substring(IntegerConstants.Get(98093), text.LastIndexOf((char)IntegerConstants.Get(98097)));
							pointer = global::System.IntPtr.Zero;
							num = metaHost.GetRuntime(text, ref RuntimeInfoIid, out pointer);
							if (num == 0 && pointer != global::System.IntPtr.Zero)
							{
								runtimeInfo = global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(pointer) as ICLRRuntimeInfo;
								num2 = global::System.Runtime.InteropServices.Marshal.Release(pointer);
								pointer = global::System.IntPtr.Zero;
								num = runtimeInfo.GetInterface(ref StrongNameClsid, ref StrongNameIid, ref pointer);
								if (num == 0 && pointer != global::System.IntPtr.Zero)
								{
									strongName = global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(pointer) as ICLRStrongName;
									global::System.Runtime.InteropServices.Marshal.Release(pointer);
									byte verified = (byte)IntegerConstants.Get(98101);
									num = strongName.StrongNameSignatureVerificationEx(assemblyPath, (byte)IntegerConstants.Get(98105), ref verified);
									// A nonzero HRESULT yields one constant. Otherwise the result
									// depends on whether the wasVerified byte equals a table
									// constant.
									return num != 0 ? IntegerConstants.Get(98117) != 0 : (verified == IntegerConstants.Get(98109) ? 1 : 0) == IntegerConstants.Get(98113);
								}
							}
						}
					}
				}
				finally
				{
					// Wrappers are released in the reverse order of acquisition. Each is nulled so
					// it cannot be released twice.
					if (strongName != null)
					{
						int num3 = global::System.Runtime.InteropServices.Marshal.ReleaseComObject(strongName);
						strongName = null;
					}
					if (runtimeInfo != null)
					{
						int num4 = global::System.Runtime.InteropServices.Marshal.ReleaseComObject(runtimeInfo);
						runtimeInfo = null;
					}
					if (metaHost != null)
					{
						int num5 = global::System.Runtime.InteropServices.Marshal.ReleaseComObject(metaHost);
						metaHost = null;
					}
				}
				return IntegerConstants.Get(98121) != 0;
			}

			/// <summary>
			/// COM calls go through vtable slots in declaration order. Parameterless entries only
			/// hold slot positions. Reordering or removing any of them sends GetInterface to the
			/// wrong slot.
			/// </summary>
			[global::System.Runtime.InteropServices.ComImport]
			[global::System.Runtime.InteropServices.Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
			[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
			private interface ICLRRuntimeInfo
			{
				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetVersionString();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetRuntimeDirectory();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int IsLoaded();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int LoadErrorString();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int LoadLibrary();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetProcAddress();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetInterface(ref global::System.Guid clsid, ref global::System.Guid riid, ref global::System.IntPtr instance);

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int IsLoadable();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int SetDefaultStartupFlags();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetDefaultStartupFlags();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int BindAsLegacyV2Runtime();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int IsStarted();
			}

			/// <summary>
			/// Only StrongNameSignatureVerificationEx is called. Every other member exists to keep
			/// the slot order intact and must stay in place.
			/// </summary>
			[global::System.Runtime.InteropServices.ComImport]
			[global::System.Runtime.InteropServices.Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
			[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
			private interface ICLRStrongName
			{
				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetHashFromAssemblyFile();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetHashFromAssemblyFileW();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetHashFromBlob();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetHashFromFile();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetHashFromFileW();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetHashFromHandle();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameCompressPublicKey();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameFreeBuffer();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameGetBlob();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameGetBlobFromImage();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameGetPublicKey();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameHashSize();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameKeyDelete();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameKeyGen();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameKeyGenEx();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameKeyInstall();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameSignatureGeneration();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameSignatureGenerationEx();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameSignatureSize();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameSignatureVerification();

				/// <summary>
				/// Byte parameters carry the native one-byte BOOLEAN values. forceVerification is
				/// set from a table constant by the caller.
				/// </summary>
				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameSignatureVerificationEx(string filePath, byte forceVerification, ref byte wasVerified);

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameSignatureVerificationFromImage();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameTokenFromAssembly();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameTokenFromAssemblyEx();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int StrongNameTokenFromPublicKey();
			}

			/// <summary>
			/// GetRuntime must stay the first member, and GetVersionFromFile the second, to match
			/// the native interface layout.
			/// </summary>
			[global::System.Runtime.InteropServices.ComImport]
			[global::System.Runtime.InteropServices.Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
			[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
			private interface ICLRMetaHost
			{
				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetRuntime(string version, ref global::System.Guid riid, out global::System.IntPtr runtime);

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int GetVersionFromFile(string filePath, global::System.Text.StringBuilder buffer, ref uint bufferLength);

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int EnumerateInstalledRuntimes();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int EnumerateLoadedRuntimes();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int RequestRuntimeLoadedNotification();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int QueryLegacyV2RuntimeBinding();

				[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
				int ExitProcess();
			}
		}
	}
}

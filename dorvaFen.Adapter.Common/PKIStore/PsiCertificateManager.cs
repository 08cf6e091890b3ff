/*
 * Wraps a native PKI store library to open a certificate store, optionally unlock it with a
 * password, and return its certificates as X509Certificate2 objects. The constructor builds a
 * session, opens a named or default store and connects when a password is given. The search and
 * listing methods then walk the native certificate list and export each entry. Every native handle
 * sits in a PsiObject, which passes it to PsiRelease when it is replaced, disposed or finalized.
 * The shared result field holds the most recent call result and is overwritten by almost every
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace dorvaFen.Adapter.Common.PKIStore
{
	/// <summary>
	/// Holds one open store per instance; the store is disconnected in Dispose, so an instance
	/// should be disposed once searches are finished.
	/// </summary>
	internal sealed class PsiCertificateManager : IDisposable
	{
		/// <summary>
		/// result is shared by every method and always holds the latest native result; assigning it
		/// releases the previous result handle first, so anything needed from a result is read into
		/// its own PsiObject before result is assigned again.
		/// </summary>
		private PsiObject session, store, result;

		internal PsiCertificateManager(string storeFile, string storePassword)
		{
			// initialize the properties
			session = new PsiObject();
			// These are allocated before any native call, so store and result are never null
			// afterwards.
			store = new PsiObject();
			result = new PsiObject();

			// create a session
			result.Value = PsiCore.PsiCreateSession();
			// The session handle is pulled out of the creation result and kept in its own object,
			// because the next assignment to result releases that creation result.
			session.Value = PsiCore.PsiGetSession(result.Value);

			// open the pki database
			if (string.IsNullOrEmpty(storeFile))
				result.Value = PsiCore.PsiOpenDefaultStore(session.Value);
			else
				result.Value = PsiCore.PsiOpenStore(session.Value, storeFile);
			// Whichever open call ran, its result yields the store handle used by every later
			// search, listing and disconnect.
			store.Value = PsiCore.PsiGetStore(result.Value);

			// authenticate the pki database
			if (!string.IsNullOrEmpty(storePassword))
				result.Value = PsiCore.PsiConnect(store.Value, storePassword);
		}

		/// <summary>
		/// Asks the native store on each read rather than caching; only a return of exactly 1
		/// counts as connected, so any other value reads as false.
		/// </summary>
		internal bool IsAuthenticated
		{
			get
			{
				return PsiCore.PsiIsConnected(store.Value) == 1;
			}
		}

		/// <summary>
		/// The same password string protects the exported PKCS#12 bytes and unlocks them again on
		/// import, so the two always match whatever value the caller passes.
		/// </summary>
		internal X509Certificate2 FindPsiCertificateByThumbprint(string certificateThumbprint, string password = "password")
		{
			// Upper-casing gives one form for hex digits; a null thumbprint throws
			// NullReferenceException here.
			certificateThumbprint=certificateThumbprint.ToUpper();
			// Only a bare 40-character SHA-1 hex string is reformatted; any other length, such as
			// a 59-character value that already has colons, is passed on unchanged apart from
			// case.
			if(certificateThumbprint.Length==40)
			{
				//insert ':' after 2 character
				StringBuilder sb = new StringBuilder();
				int index=0;
				// Each pass copies one two-character pair of the 40-character thumbprint, so
				// "AB12CD..." becomes "AB:12:CD:...".
				while (index < certificateThumbprint.Length) {
					sb.Append(certificateThumbprint.Substring(index, 2));    
					index+=2;
					// No colon follows the last pair, so 20 pairs get 19 colons and the result is
					// 59 characters long.
					if(index!=certificateThumbprint.Length)
						sb.Append(':');
				}
				certificateThumbprint=sb.ToString();
			}
			// The filter has a single entry, so only the SHA-1 fingerprint attribute constrains
			// the search.
			var filterParameters = new Dictionary<string, string>
			{
				{ PsiCertificateAttribute.SHA1Fingerprint,  certificateThumbprint }
			};

			// Gives null when nothing matches; when several certificates match, the first in the
			// native iterator's order is returned.
			return FindPsiCertificate(filterParameters, password).FirstOrDefault();
		}

		/// <summary>
		/// A null subject throws at the prefix check, and no password is passed, so the default one
		/// is used if the store is connected.
		/// </summary>
		internal X509Certificate2 FindPsiCertificateBySubject(string subject)
		{
			// The prefix check is case-sensitive: "Server01" becomes "CN=Server01", "CN=Server01"
			// stays as it is, but "cn=Server01" becomes "CN=cn=Server01".
			if (!subject.StartsWith("CN="))
				subject = "CN=" + subject;

			var filterParameters = new Dictionary<string, string>
			{
				{ PsiCertificateAttribute.Subject,  subject }
			};

			return FindPsiCertificate(filterParameters).FirstOrDefault();
		}

		/// <summary>
		/// Builds a native selector from the filter, runs the search, and turns each hit into an
		/// X509Certificate2: with the private key through PKCS#12 when connected, as the public
		/// certificate alone otherwise. A failed search throws instead of returning an empty array.
		/// </summary>
		internal X509Certificate2[] FindPsiCertificate(Dictionary<string, string> filterParameters, string password = "password")
		{
			// One length variable is reused for each exported buffer and for the error text.
			int bufLen;
			var certificateCollection = new List<X509Certificate2>();
			var certificates = new PsiCertificateManager.PsiObject();
			var iCertificates = new PsiCertificateManager.PsiObject();
			var selector = new PsiCertificateManager.PsiObject();
			// create a selection of certificates
			selector.Value = PsiCore.PsiNewList();
			// Each dictionary entry becomes one native name/value attribute in the selector list;
			// dictionary keys are unique, so no attribute name is added twice.
			foreach (var parameter in filterParameters)
			{
				var attribute = new PsiCertificateManager.PsiObject();
				attribute.Value = PsiCore.PsiNewAttribute(parameter.Key, parameter.Value);
				PsiCore.PsiAdd(selector.Value, attribute.Value);
			}

			// select certificates according to the filter parameters
			result.Value = PsiCore.PsiFindCertificates(store.Value, selector.Value);

			// enumerate the selection of certificates
			if (result.IsCallSuccessful())
			{
				// The certificate list is taken from the search result and held separately,
				// because result is overwritten by each export inside the loop.
				certificates.Value = PsiCore.PsiGetCertificates(result.Value);
				iCertificates.Value = PsiCore.PsiGetIterator(certificates.Value);
				// Iteration stops on any return other than 1.
				while (PsiCore.PsiHasNext(iCertificates.Value) == 1)
				{
					// A new wrapper per item means setting its Value never releases the handle
					// from an earlier pass.
					var certificate = new PsiCertificateManager.PsiObject();
					certificate.Value = PsiCore.PsiNext(iCertificates.Value);

					// The connection state is checked again for each certificate rather than once
					// before the loop.
					if(IsAuthenticated){
						// This assignment releases the search result held in result; the list and
						// iterator were already taken from it.
						result.Value = PsiCore.PsiExportP12(store.Value, certificate.Value, password);
						// The native value length sizes the managed buffer exactly, and the same
						// length is passed back as the copy limit.
						bufLen = PsiCore.PsiGetValueLength(result.Value);
						var p12Buffer = new byte[bufLen];
						PsiCore.PsiGetValue(result.Value, p12Buffer, bufLen);
						// The imported private key lives as long as this object; Exportable allows
						// it to be exported again, as installing it into a store does.
						certificateCollection.Add(new X509Certificate2(p12Buffer, password,X509KeyStorageFlags.Exportable));
					}else{
						// Without a connection only the public certificate is exported, so these
						// objects carry no private key.
						result.Value = PsiCore.PsiExportCertificate(store.Value, certificate.Value);
						bufLen = PsiCore.PsiGetValueLength(result.Value);
						var derBuffer = new byte[bufLen];
						PsiCore.PsiGetValue(result.Value, derBuffer, bufLen);
						certificateCollection.Add(new X509Certificate2(derBuffer));
					}
				}
			}
			else
			{
				// On failure the message text and code are fetched from the result and thrown, so
				// a failed search is not taken for a store without the certificate.
				bufLen = PsiCore.PsiGetMessageTextLength(result.Value);
				// The builder's capacity is set to the reported length, matching the size passed
				// to the native copy.
				StringBuilder message = new StringBuilder(bufLen);
				PsiCore.PsiGetMessageText(result.Value, message, bufLen);
				// The numeric code sits next to the text in the exception message, giving for
				// example "PKI certificate search failed: <text> (<code>)".
				var messageCode = PsiCore.PsiGetMessageCode(result.Value);
				throw new ApplicationException(string.Format("PKI certificate search failed: {0} ({1})", message, messageCode));

			}
			// A search that succeeds with no hits returns an empty array, not null.
			return certificateCollection.ToArray();
		}

		/// <summary>
		/// Lists every certificate in the store with no selector, always as public certificates
		/// even when connected, and keeps only those valid at the moment of the check.
		/// </summary>
		public X509Certificate2[] ListPsiCertificates()
		{
			int bufLen;
			var certificateCollection = new List<X509Certificate2>();
			var certificates = new PsiCertificateManager.PsiObject();
			var iCertificates = new PsiCertificateManager.PsiObject();

			// Listing has no selector, so the native call returns every certificate in the store.
			result.Value = PsiCore.PsiListCertificates(store.Value);

			// enumerate the selection of certificates
			if (result.IsCallSuccessful())
			{
				certificates.Value = PsiCore.PsiGetCertificates(result.Value);
				iCertificates.Value = PsiCore.PsiGetIterator(certificates.Value);
				while (PsiCore.PsiHasNext(iCertificates.Value) == 1)
				{
					var certificate = new PsiCertificateManager.PsiObject();
					certificate.Value = PsiCore.PsiNext(iCertificates.Value);
					// Only the public certificate is exported here, whether or not the store is
					// connected.
					result.Value = PsiCore.PsiExportCertificate(store.Value, certificate.Value);
					bufLen = PsiCore.PsiGetValueLength(result.Value);
					var derBuffer = new byte[bufLen];
					PsiCore.PsiGetValue(result.Value, derBuffer, bufLen);
					// The certificate is built first because its validity dates are only read on
					// the managed side.
					var cert=new X509Certificate2(derBuffer);
					// Both ends are inclusive and are compared in local time, which is how
					// X509Certificate2 reports NotBefore and NotAfter: a certificate valid until
					// yesterday, or from tomorrow onward, is left out.
					if(cert.NotAfter >= DateTime.Now && cert.NotBefore <= DateTime.Now){
						certificateCollection.Add(cert);
					}
				}
			}
			else
			{
				// As in the search, a failed listing throws with the message text and code.
				bufLen = PsiCore.PsiGetMessageTextLength(result.Value);
				StringBuilder message = new StringBuilder(bufLen);
				PsiCore.PsiGetMessageText(result.Value, message, bufLen);
				var messageCode = PsiCore.PsiGetMessageCode(result.Value);
				throw new ApplicationException(string.Format("PKI certificate listing failed: {0} ({1})", message, messageCode));

			}
			// Expired and not-yet-valid certificates are dropped, so this can be empty even when
			// the store holds certificates.
			return certificateCollection.ToArray();
		}

		/// <summary>
		/// Only the store connection is ended here; the session, store and result handles are
		/// released when their PsiObject wrappers are finalized.
		/// </summary>
		public void Dispose()
		{
			// disconnect from the pki database
			if (store != null)
				result.Value = PsiCore.PsiDisconnect(store.Value);
		}

		/// <summary>
		/// Owns one native handle and hands it to PsiRelease exactly once, whether through the
		/// setter, Dispose or the finalizer.
		/// </summary>
		private class PsiObject : IDisposable
		{
			/// <summary>
			/// Zero means no handle is held; the release code uses it as the empty marker.
			/// </summary>
			private IntPtr _value;

			public IntPtr Value
			{
				get { return _value; }
				// Setting a value first releases whatever handle is held, so a wrapper never leaks
				// a handle it is overwritten with.
				set
				{
					Dispose(false);
					_value = value;
				}
			}

			/// <summary>
			/// An explicit Dispose releases the handle now and removes the object from
			/// finalization, so PsiRelease is not called a second time later.
			/// </summary>
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// The disposing flag is not read; both paths release the handle the same way.
			/// </summary>
			protected void Dispose(bool disposing)
			{
				// Clearing the field after release makes repeated calls, from the setter, Dispose
				// or the finalizer, do nothing.
				if (_value != IntPtr.Zero)
				{
					PsiCore.PsiRelease(_value);
					_value = IntPtr.Zero;
				}
			}

			/// <summary>
			/// Releases the handle if the wrapper is collected without being disposed, which is how
			/// wrappers created inside the methods above get freed.
			/// </summary>
			~PsiObject()
			{
				Dispose(false);
			}

			/// <summary>
			/// Interprets the held handle as a call result: 0 means failed, 1 means succeeded, and
			/// any other value throws, so an unknown state is not read as either outcome.
			/// </summary>
			public bool IsCallSuccessful()
			{
				var successFlag = PsiCore.PsiIsCallSuccessful(this.Value);
				if (successFlag == 0) return false;
				if (successFlag == 1) return true;
				throw new ApplicationException("Call could not be verified");
			}
		}
	}

	/// <summary>
	/// Declares the exported functions of the native library for platform invoke. Most return an
	/// IntPtr result or object handle that the caller wraps in a PsiObject and checks with
	/// PsiIsCallSuccessful; the int returns are counts, lengths or 0/1 flags.
	/// </summary>
	internal sealed class PsiCore
	{
		// Core
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiCreateSession")]
		internal static extern IntPtr PsiCreateSession();
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiRelease")]
		internal static extern void PsiRelease(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiOpenDefaultStore")]
		internal static extern IntPtr PsiOpenDefaultStore(IntPtr session);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiOpenStore")]
		internal static extern IntPtr PsiOpenStore(IntPtr session, [System.Runtime.InteropServices.In] string file);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiCreateStore")]
		internal static extern IntPtr PsiCreateStore(IntPtr session, string file, string password);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiImport")]
		internal static extern IntPtr PsiImport(IntPtr container, IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiImportP12")]
		internal static extern IntPtr PsiImportP12(IntPtr container, IntPtr p12Buffer, int size, string password);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiImportCertificate")]
		internal static extern IntPtr PsiImportCertificate(IntPtr container, IntPtr certificate, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiExportP12")]
		internal static extern IntPtr PsiExportP12(IntPtr container, IntPtr certificate, string password);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiExportCertificate")]
		internal static extern IntPtr PsiExportCertificate(IntPtr store, IntPtr certificate);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiChangePassword")]
		internal static extern IntPtr PsiChangePassword(IntPtr container, string oldPassword, string newPassword);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiRemove")]
		internal static extern IntPtr PsiRemove(IntPtr container, IntPtr obj);
		/// <summary>
		/// The PsiGet functions from here on pull a typed handle out of a result handle, as the
		/// constructor does for the session and the store.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetSession")]
		internal static extern IntPtr PsiGetSession(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetStore")]
		internal static extern IntPtr PsiGetStore(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetAttributes")]
		internal static extern IntPtr PsiGetAttributes(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetCertificates")]
		internal static extern IntPtr PsiGetCertificates(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetDirectories")]
		internal static extern IntPtr PsiGetDirectories(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetTokens")]
		internal static extern IntPtr PsiGetTokens(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetModules")]
		internal static extern IntPtr PsiGetModules(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetMimeMessage")]
		internal static extern IntPtr PsiGetMimeMessage(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetCRLs")]
		internal static extern IntPtr PsiGetCRLs(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetParts")]
		internal static extern IntPtr PsiGetParts(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetSignatures")]
		internal static extern IntPtr PsiGetSignatures(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetResults")]
		internal static extern IntPtr PsiGetResults(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiIsCallSuccessful")]
		internal static extern int PsiIsCallSuccessful(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiIsPrivateKeyAvailable")]
		internal static extern int PsiIsPrivateKeyAvailable(IntPtr container, IntPtr certificate);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetMessageCode")]
		internal static extern int PsiGetMessageCode(IntPtr result);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetMessageText")]
		internal static extern int PsiGetMessageText(IntPtr result, StringBuilder buffer, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetMessageTextLength")]
		internal static extern int PsiGetMessageTextLength(IntPtr result);
		// Helpers
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiPrepareCertificate")]
		internal static extern IntPtr PsiPrepareCertificate(IntPtr session, IntPtr lpData, int nData);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiPrepareCRL")]
		internal static extern IntPtr PsiPrepareCRL(IntPtr session, IntPtr lpData, int nData);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiPrepareDirectory")]
		internal static extern IntPtr PsiPrepareDirectory(IntPtr session, string issuer, string url);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiPrepareModule")]
		internal static extern IntPtr PsiPrepareModule(IntPtr session, string name, string library);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListAttributes")]
		internal static extern IntPtr PsiListAttributes(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListCertificates")]
		internal static extern IntPtr PsiListCertificates(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListDirectories")]
		internal static extern IntPtr PsiListDirectories(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListParts")]
		internal static extern IntPtr PsiListParts(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListSignatures")]
		internal static extern IntPtr PsiListSignatures(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListModules")]
		internal static extern IntPtr PsiListModules(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListResults")]
		internal static extern IntPtr PsiListResults(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListTokens")]
		internal static extern IntPtr PsiListTokens(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiListCRLs")]
		internal static extern IntPtr PsiListCRLs(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindCertificates")]
		internal static extern IntPtr PsiFindCertificates(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindDirectories")]
		internal static extern IntPtr PsiFindDirectories(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindModules")]
		internal static extern IntPtr PsiFindModules(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindCRLs")]
		internal static extern IntPtr PsiFindCRLs(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindParts")]
		internal static extern IntPtr PsiFindParts(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindSignatures")]
		internal static extern IntPtr PsiFindSignatures(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindResults")]
		internal static extern IntPtr PsiFindResults(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiFindTokens")]
		internal static extern IntPtr PsiFindTokens(IntPtr obj, IntPtr selectors);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiNewList")]
		internal static extern IntPtr PsiNewList();
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiAdd")]
		internal static extern int PsiAdd(IntPtr list, IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetAt")]
		internal static extern IntPtr PsiGetAt(IntPtr list, int pos);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetIterator")]
		internal static extern IntPtr PsiGetIterator(IntPtr list);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiSize")]
		internal static extern int PsiSize(IntPtr list);
		/// <summary>
		/// Returns 1 while items remain; the loops above stop on any other value.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiHasNext")]
		internal static extern int PsiHasNext(IntPtr iList);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiNext")]
		internal static extern IntPtr PsiNext(IntPtr iList);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiNewAttribute")]
		internal static extern IntPtr PsiNewAttribute(string name, string value);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetName")]
		internal static extern int PsiGetName(IntPtr obj, string buffer, int size);
		/// <summary>
		/// [Out] makes the marshaler copy the native bytes back into the managed array after the
		/// call; the length from PsiGetValueLength sets both the array size and this size argument.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetValue")]
		internal static extern int PsiGetValue(IntPtr obj, [System.Runtime.InteropServices.Out] byte[] buffer, [System.Runtime.InteropServices.In] int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetNameLength")]
		internal static extern int PsiGetNameLength(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiGetValueLength")]
		internal static extern int PsiGetValueLength(IntPtr obj);
		// Store
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiVerify")]
		internal static extern IntPtr PsiVerify(IntPtr store, IntPtr certificate);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiConnect")]
		internal static extern IntPtr PsiConnect(IntPtr obj, string password);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiDisconnect")]
		internal static extern IntPtr PsiDisconnect(IntPtr obj);
		/// <summary>
		/// Returns 1 when connected, which is the only value IsAuthenticated treats as true.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiIsConnected")]
		internal static extern int PsiIsConnected(IntPtr obj);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiRegister")]
		internal static extern IntPtr PsiRegister(IntPtr store, IntPtr token);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiUnregister")]
		internal static extern IntPtr PsiUnregister(IntPtr store, IntPtr token);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiIsDefault")]
		internal static extern int PsiIsDefault(IntPtr store, IntPtr obj);
		// Directories
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiAddDirectory")]
		internal static extern IntPtr PsiAddDirectory(IntPtr obj, string issuer, string url);
		// Modules
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiAddModule")]
		internal static extern IntPtr PsiAddModule(IntPtr obj, string name, string libFile);
		// Envelope
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiEnvelope")]
		internal static extern IntPtr PsiEnvelope(IntPtr store, IntPtr certificates, IntPtr message, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiSignOpaque")]
		internal static extern IntPtr PsiSignOpaque(IntPtr store, IntPtr certificates, IntPtr message, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiSignClear")]
		internal static extern IntPtr PsiSignClear(IntPtr store, IntPtr certificates, IntPtr message, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiDecodeOpaque")]
		internal static extern IntPtr PsiDecodeOpaque(IntPtr store, IntPtr message, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiDecodeClear")]
		internal static extern IntPtr PsiDecodeClear(IntPtr store, IntPtr certificates, int messageSize, IntPtr content, int contentSize);
		// CRL
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiImportCRL")]
		internal static extern IntPtr PsiImportCRL(IntPtr store, IntPtr derCRL, int size);
		// MIME
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeStart")]
		internal static extern IntPtr PsiMimeStart(IntPtr session, IntPtr atrributes);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeAttach")]
		internal static extern IntPtr PsiMimeAttach(IntPtr message, IntPtr atrributes, IntPtr attachment, int size);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeEnvelope")]
		internal static extern IntPtr PsiMimeEnvelope(IntPtr message, IntPtr certificates);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeSignOpaque")]
		internal static extern IntPtr PsiMimeSignOpaque(IntPtr message, IntPtr certificates);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeSignClear")]
		internal static extern IntPtr PsiMimeSignClear(IntPtr message, IntPtr certificates);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeCompress")]
		internal static extern IntPtr PsiMimeCompress(IntPtr message);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeFinish")]
		internal static extern IntPtr PsiMimeFinish(IntPtr repository, IntPtr message);
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiMimeDecode")]
		internal static extern IntPtr PsiMimeDecode(IntPtr repository, IntPtr message, int size);
		// pkcs#11
		[System.Runtime.InteropServices.DllImport("PsiCore.dll", EntryPoint = "PsiInitializeToken")]
		internal static extern IntPtr PsiInitializeToken(IntPtr token, string SOPin, string pin, string label);
	}


}

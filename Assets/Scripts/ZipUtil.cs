/*
 * Wraps DotNetZip to unpack archives into a folder, creating it first and silently overwriting
 * existing files, optionally with a password and a progress handler, and to pack files into a new
 * archive.
 */
using Ionic.Zip;
using System;
using System.IO;

public class ZipUtil {
	public static void Unzip(string zipFilePath, string location) {
		System.IO.Directory.CreateDirectory(location);
		using (ZipFile zip = ZipFile.Read(zipFilePath)) {
			zip.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
		}
	}

	public static bool UnzipWithPass(string zipFilePath, string location, string pass, EventHandler<ExtractProgressEventArgs> ExtractProgress = null) {
		// The password is checked before the folder is created, so a wrong password returns false
		// with nothing written.
		if (!ZipFile.CheckZipPassword(zipFilePath, pass)) return false;
		System.IO.Directory.CreateDirectory(location);
		using (ZipFile zip = ZipFile.Read(zipFilePath)) {
			if(ExtractProgress != null) zip.ExtractProgress += ExtractProgress; // Unable to set to null, all async call will fail
			zip.Password = pass;
			zip.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
			zip.Dispose();
		}
		return true;
	}

	public static bool UnzipWithPass(MemoryStream zipFileData, string location, string pass, EventHandler<ExtractProgressEventArgs> ExtractProgress = null) {
		try {
			System.IO.Directory.CreateDirectory(location);
			// Unlike the path overload, the password is only tested during extraction.
			using (ZipFile zip = ZipFile.Read(zipFileData)) {
				if (ExtractProgress != null) zip.ExtractProgress += ExtractProgress; // Unable to set to null, all async call will fail
				zip.Password = pass;
				zip.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
				zip.Dispose();
			}
		} catch(BadPasswordException) {
			return false;
		}
		return true;
	}

	public static bool CheckPass(string zipFilePath, string pass) {
		return ZipFile.CheckZipPassword(zipFilePath, pass);
	}

	public static void Zip(string zipFileName, params string[] files) {
		// GetFullPath lets a bare file name resolve to the current directory instead of an empty
		// directory name.
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(zipFileName)));
		using (ZipFile zip = new ZipFile()) {
			foreach (string file in files)
				zip.AddFile(file, "");
			zip.Save(zipFileName);
		}
	}
}

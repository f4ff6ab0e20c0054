/*
 * Reads, writes and deletes files under Unity's persistentDataPath, reporting failures to the user
 * and to RemoteSaves. A constructor flag picks the role: the cache instance roots at the cache
 * subfolder, remembers written or found names in _onDisk, and checks for a marker file left by the
 * previous run. The other instance roots at persistentDataPath itself and keeps no _onDisk set.
 * Each constructor call stores itself in the static field for its role.
 */
using System.IO;
using System;
using System.Collections.Generic;

public class FCDiskUtility
{
    private const string SHUTDOWN_NORMALLY_FILE = "wrekt.txt";
    
    public static FCDiskUtility instanceCache;
    public static FCDiskUtility instance;

    private string _rootFolder;
    private bool _isCache;

    public HashSet<string> _onDisk;

    public FCDiskUtility(bool isCache)
    {
        _isCache = isCache;
        
        //scopes
        if (isCache)
        {
            instanceCache = this;
            _onDisk = new HashSet<string>();
            // The root ends in a slash, so GetFullPath only appends the relative name.
            _rootFolder = string.Format("{0}/cache/", UnityEngine.Application.persistentDataPath);
            
            CreateRootFolder();

            //crash check..
            ShutdownNormally_Check();
            ShutdownNormallyFile_Create();
        }
        else
        {
            instance = this;
            _rootFolder = string.Format("{0}/", UnityEngine.Application.persistentDataPath);
        }
    }

    public bool Add(string filename, byte[] bytes)
    {
        string full = GetFullPath(filename);
        // A name already recorded by the cache returns true without writing, so new bytes for a
        // known name are not stored.
        if (_isCache && _onDisk.Contains(filename))
        {
            return true;
        }

        // Each stage (make directory, delete old file, write) runs only if the previous succeeded;
        // a failure is reported through HandleDiskFullException and makes Add return false.
        bool success = true;
        try
        {
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
        catch (Exception e)
        {
            success = false;
            HandleDiskFullException(e, full);
        }

        if (success)
        {
            FileInfo fileInfo = new FileInfo(full);
            if (fileInfo == null)
            {
                ZENLANIX.Debug.LogError("FCCacheDisk: Add: get file info for writing failed: " + full);
            }
            else
            {
                //if it already exists, just overwrite it.
                try
                {
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    HandleDiskFullException(e, full);
                }
            }
        }

        if (success)
        {
            //create it
            try
            {
                using FileStream fs = File.Create(full);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                success = false;
                HandleDiskFullException(e, full);
            }
        }

        if (success && _isCache)
        {
            _onDisk.Add(filename);
        }
        return success;
    }

    public byte[] Get(string filename)
    {
        string full = GetFullPath(filename);
        if (DoesFileExist(full))
        {
            // Read errors are not caught here and reach the caller.
            byte[] bytes = File.ReadAllBytes(full);
            return bytes;
        }
        return null;
    }

    public string GetFullPathIfExists(string filename)
    {
        string full = GetFullPath(filename);
        // A name in _onDisk is answered without touching the disk; otherwise a file found on disk
        // is recorded for next time.
        if (_onDisk.Contains(filename))
        {
            return full;
        }

        if (DoesFileExist(full))
        {
            _onDisk.Add(filename);
            return full;
        }
        return null;
    }

    public void Delete(string filename)
    {
        DeleteFile(filename);
    }

    private void CreateRootFolder()
    {
        if (!Directory.Exists(GetFullPath(string.Empty)))
        {
            Directory.CreateDirectory(GetFullPath(string.Empty));
        }
    }

    public string GetFullPath(string filename)
    {
        return string.Format("{0}{1}", _rootFolder, filename);
    }
    
    private bool DoesFileExist(string fullPath)
    {
        return File.Exists(fullPath);
    }

    private void HandleDiskFullException(System.Exception ex, string extraInfo = null)
    {
        // A full disk is recognised by the text "Disk full" in the exception; any other failure
        // shows its message with a Retry option and uploads at most 200 characters of the
        // exception text.
        if (ex.ToString().Contains("Disk full"))
        {
            Brain.instance.ShowGenericErrorMessage("Error: Your device is out of storage space. Free up space on your device to enable Slots Vacation to load faster.", null, "OK");
            RemoteSaves.instance.UploadUserError("download_error", "device out of storage space", false);
        }
        else
        {
            Brain.instance.ShowGenericErrorMessage("Error: " + ex.Message, null, "Retry");
            ZENLANIX.Debug.Log(ex.ToString());
            if (extraInfo != null)
            {
                ZENLANIX.Debug.Log("ExtraInfo: " + extraInfo);
            }

            //upload debug event
            string exText = ex.ToString();
            RemoteSaves.instance.UploadUserError("disk_error", exText.Substring(0, Math.Min(200, exText.Length)), false);
        }
    }

    private void DeleteFile(string filename)
    {
        // The name leaves _onDisk even when no file exists, so the next lookup goes to disk.
        if (_isCache)
        {
            _onDisk.Remove(filename);
        }
        string full = GetFullPath(filename);
        if (File.Exists(full))
        {
            File.Delete(full);
        }
    }

    public void DeleteDirectory(string filename)
    {
        if (_isCache)
        {
            // Only names under filename + "/" are forgotten, e.g. "themes/a" drops
            // "themes/a/x.png" but keeps "themes/ab.png".
            _onDisk.RemoveWhere(f => f.StartsWith(filename + "/"));
        }
        // Appending a dummy file name and taking its directory turns the name into the folder
        // path, e.g. "themes/a" gives the root plus "themes/a".
        string full = GetFullPath(filename + "/blah.txt");
        string dir = Path.GetDirectoryName(full);
        if (dir.IsNotEmpty() && Directory.Exists(dir))
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception e)
            {
                ZENLANIX.Debug.LogErrorFormat("DeleteDirectory: failed deleting '{0}': {1}", dir, e.ToString());
            }
            // Recreates the root in case the delete removed it.
            CreateRootFolder();
        }
    }

    //crash tracking
    public void ShutdownNormallyFile_Create()
    {
        try
        {
            // Failures are ignored; without the marker the next start reports no crash.
            string full = GetFullPath(SHUTDOWN_NORMALLY_FILE);
            FileStream fs = File.Create(full);
            fs.Close();
        }
        catch
        {
        }
    }

    public void ShutdownNormallyFile_Delete()
    {
        DeleteFile(SHUTDOWN_NORMALLY_FILE);
    }

    public void ShutdownNormally_Check()
    {
        if (File.Exists(GetFullPath(SHUTDOWN_NORMALLY_FILE)))
        {
            //say we crashed!
            var te = new TrackingEvent(TrackingEventCategory.debug)
            {
                sub1 = TrackingEventSub1.app_crash,
            };
            TrackingEngine.UploadEvent(te, true);
        }
    }
}

// Stand-in for the NativeShare plugin: there is no share sheet here, so Share() prints what it would share.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NativeShare
{
    private string mSubject;
    private string mText;
    private List<string> mFiles = new List<string>();

    public NativeShare SetSubject(string iSubject)
    {
        mSubject = iSubject;
        return this;
    }

    public NativeShare SetText(string iText)
    {
        mText = iText;
        return this;
    }

    public NativeShare AddFile(string iPath)
    {
        mFiles.Add(iPath);
        return this;
    }

    public void Share()
    {
        Debug.Log("Share: subject \"" + mSubject + "\", text \"" + mText + "\"");
        foreach (string file in mFiles)
        {
            Debug.Log("Share: file " + file + (File.Exists(file) ? " (exists)" : " (missing)"));
        }
    }
}

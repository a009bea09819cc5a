/*
 * Holds one asset bundle's file name, zip name, hash and type; bundle and isLoaded start as null
 * and false and are set only from outside the constructor.
 */
using UnityEngine;

public class BundleInfo
{ 
    public string fileName;
    public string zipFileName;
    public string hash;
    public AssetBundle bundle;
    public bool isLoaded;
    public AssetsBundleType type = AssetsBundleType.None;

    public BundleInfo(string _fileName, string _zipFileName, string _hash, AssetsBundleType _type)
    {
        fileName = _fileName;
        zipFileName = _zipFileName;
        hash = _hash;
        type = _type;
    }
}

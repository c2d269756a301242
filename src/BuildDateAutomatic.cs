/*** THIS FILE IST GENERATED AUTOMATICALLY - DO NOT EDIT! ***/
using UnityEngine;

public class BuildDateAutomatic : MonoBehaviour
{
    public string GetFileInfo()
    {
        return ("2020-07-11");
    }
}

using UnityEngine;
using UnityEngine.UI;

public class BuildDateController : MonoBehaviour
{
    public BuildDateAutomatic BuildDateAutomatic;
    public Text buildDateText;
    // Start is called before the first frame update
    void Start()
    {
        if (Application.isEditor)
        {
            string SourceText;
            string  ToSaveDay = '"'+System.DateTime.Now.ToString("yyyy-MM-dd")+'"';
            SourceText = "/*** THIS FILE IST GENERATED AUTOMATICALLY - DO NOT EDIT! ***/\r\n" +
                "using System.Collections;\r\nusing System.Collections.Generic;\r\nusing UnityEngine;\r\n" +
                "public class BuildDateAutomatic : MonoBehaviour\r\n" +
                "{\r\n    public string GetFileInfo()\r\n    {\r\n        return (" + 
                ToSaveDay + ");\r\n    }\r\n}";
            string FileName = "Assets/BuildDateAutomatic.cs";
            byte[] Bytes2Save = System.Text.Encoding.UTF8.GetBytes(SourceText);
            System.IO.File.WriteAllBytes(FileName, Bytes2Save);
        }
        buildDateText.text = BuildDateAutomatic.GetFileInfo();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

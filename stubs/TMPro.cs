// Stand-in for TextMesh Pro (TMPro): text, input field and dropdown state as plain data.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
        public List<OptionData> options = new List<OptionData>();
        public void AddOptions(List<OptionData> options) => this.options.AddRange(options);

        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }

        public class OptionData
        {
            public string text;
            public OptionData(string text) => this.text = text;
        }
    }
}

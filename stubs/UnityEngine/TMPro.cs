// Stand-in for TextMesh Pro: the text component the scripts write to.
namespace TMPro;

public class TMP_Text : UnityEngine.Component { public string text; }

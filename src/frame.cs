using UnityEngine;
using UnityEngine.UI;

public class frame : MonoBehaviour
{
    Text text;
    // Start is called before the first frame update
    void Start()
    {
        text = gameObject.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if(text == null)
        {
            return;
        }

        // Time.deltaTime is 0 while paused, and 1/0 would round to a meaningless value.
        if(Time.timeScale == 0)
        {
            text.text = "FPS : 60";
        }
        else
            text.text = "FPS : " + Mathf.RoundToInt(1.0f / Time.deltaTime);
    }
}

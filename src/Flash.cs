using UnityEngine;

public class Flash : Panel
{

    public float time;
    float timeCount;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Hides the panel once after `time` seconds, then disables itself so Update stops
        // counting.
        timeCount += Time.deltaTime;
        if (timeCount > time)
        {
            Hide();
            enabled = false;
        }
    }
}

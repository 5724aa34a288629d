/*
 * Scrolls a renderer's shared material texture vertically while isScrolling is set, and puts back
 * the starting offset when the component is disabled.
 */
using UnityEngine;

public class ScrollingBackground : MonoBehaviour {

    public float scrollSpeed;
    public bool isScrolling;
    [HideInInspector]
    public float gameSpeed;

    Vector2 savedOffset;

    void Start()
    {
        savedOffset = GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex");
    }
	
    // Update is called once per frame
    void Update()
    {
        if (isScrolling)
        {
            // Wraps time times speed into the 0 to 1 range, e.g. time 7.5 and speed 0.2 give 0.5;
            // x stays at the saved offset.
            float y = Mathf.Repeat(Time.time * scrollSpeed, 1);
            Vector2 offset = new Vector2(savedOffset.x, y);
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
        }
    }

    void OnDisable()
    {
        // The shared material is used by every renderer that holds it, so the saved offset is
        // restored here to undo the scroll for all of them.
        GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
        isScrolling = false;
    }
}

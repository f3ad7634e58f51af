/*
 * Fades a picked-up object out and then destroys it. Start switches it to a transparent shader so
 * alpha changes show, retags it, and speeds up any RotateObject on it. FixedUpdate lowers alpha
 * each physics step.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
	
	public float fadeRate=1.1f;
	// Use this for initialization
	void Start ()
	{
        gameObject.renderer.material.shader=Shader.Find("Transparent/Diffuse");
        gameObject.tag="ProcessedPowerup";
        RotateObject tmpRotater=gameObject.GetComponent<RotateObject>();
        if (tmpRotater!=null) {
            tmpRotater.multiplier=4.0f;
        }
	}

	void FixedUpdate()
    {
        Color tmpColor=renderer.material.color;
        float alpha;
        if (tmpColor.a > 0) {
            // At the default fadeRate of 1.1 per second, a fully opaque material reaches zero in
            // about 0.91 seconds.
            alpha=tmpColor.a-(fadeRate*Time.deltaTime);
        }
        else {
            alpha=0;
        }
        renderer.material.color=new Color(tmpColor.r,tmpColor.g,tmpColor.b,alpha);
        if (alpha<=0) {
            Destroy(gameObject);
        }
    }
}

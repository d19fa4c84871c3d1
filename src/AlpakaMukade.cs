/*
 * A food creature that can hide. Hide waits one or two seconds, makes it visible on layer 0 near
 * the right hide point and aims it at the left one. Update then walks it between the two points
 * until hide_count reaches 1000, when Run ends hiding. When not hiding, it behaves as the base
 * Alpaka.
 */
using UnityEngine;
using System.Collections;
public class AlpakaMukade : Alpaka {
    public bool hide;
    public const int HIDE_R = 0;
    public const int HIDE_L = 1;
    public int hide_pos;
    public Transform target_hide_r;
    public Transform target_hide_l;
    public int hide_count;
    void Update() {
        if (hide) {
            // Moves at 100 units per second toward the current hide point.
            Vector2 cur = Vector2.MoveTowards (transform.position, target, 200f * Time.deltaTime * 0.5f);
            transform.position = new Vector3 (cur.x, cur.y, transform.position.z);
            GetWalkTexture (transform);
            if (Vector2.Distance (transform.position, target) < 0.1f) {
                // At the point, each frame adds 1 to hide_count half the time. At every multiple
                // of 500, including 0, the creature switches sides, and at 1000 it stops hiding.
                if (Random.Range (0, 2) == 0) {
                    hide_count += 1;
                }
                if (hide_count%500 == 0) {
                    if (hide_pos == HIDE_R) {
                        target = target_hide_r.position;
                        hide_pos = HIDE_L;
                    } else {
                        target = target_hide_l.position;
                        hide_pos = HIDE_R;
                    }
                    alpaca_sprite.ChangeDir (target, AlpacaSprite.eSE.NONE);
                }
                if (hide_count == 1000) {
                    Run ();
                }
	    }
        } else {
            base.Update ();
        }
    }
    public override void GetWalkTexture(Transform t){
        walk_count += 1;
    }
    public void Hide(){
        StartCoroutine (_hide ());
    }
    private IEnumerator _hide(){
        yield return new WaitForSeconds(Random.Range(1,3));
        GetComponent<Renderer> ().enabled = true;
        gameObject.layer = 0;
        transform.position = target_hide_r.position;
        alpaca_sprite.ChangeDir (target_hide_l.position, AlpacaSprite.eSE.NONE);
        transform.position = new Vector3 (transform.position.x - 0.7f, transform.position.y, transform.position.z);
        target = target_hide_l.position;
        hide_pos = HIDE_R;
        hide = true;
    }
    public override void Run(){
        hide = false;
        base.Run ();
    }
    public override void ChangeAlpaka(STATE s , Vector3 t){
        alpaca_sprite.ChangeDir (t, AlpacaSprite.eSE.NONE);
    }
    public void ChangeScale(SCALE type){}
}

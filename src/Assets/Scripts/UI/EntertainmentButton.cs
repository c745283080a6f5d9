/*
 * A click on this item, when the pointer is not over a UI element and the item's collider is the
 * first one hit, sends the player through PathFinder to the cell one step +y from the item.
 * OnFinish starts an endless dance animation and adds 150 seconds to the Entertainment vital need.
 * OnFinish relies on myplayer, which only GoToRadioAndDance assigns.
 */
using UnityEngine;

public class EntertainmentButton : MonoBehaviour {
    /// <summary>
    /// Assigned in GoToRadioAndDance and read by OnFinish.
    /// </summary>
    GameObject myplayer;

	void Update () {
        if (UICamera.hoveredObject == null && Input.GetMouseButtonDown(0))
        {
            Vector3 mPosReal = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D[] results = Physics2D.OverlapPointAll(new Vector2(mPosReal.x, mPosReal.y));

            if (results.Length > 0 && results[0].gameObject == this.gameObject)
            {
                GoToRadioAndDance();
            }
        }
    }

    public void GoToRadioAndDance()
    {
        myplayer = GameObject.FindGameObjectWithTag("Player");

        int[] thisISOPos = Utils.WorldToISOCell(transform.position);

        // The target is the item's own cell shifted by +1 in y, with the item passed to GoTo.
        myplayer.GetComponent<PathFinder>().GoTo(gameObject, new int[] { thisISOPos[0], thisISOPos[1] + 1 }, false);
    }

    public void OnFinish()
    {
        //Empezamos animación de bailar infinita
        myplayer.GetComponent<CharacterAnimator>().SetAnimationState(AnimationStateMachine.DANCE, false);

        // The vital need is updated only if an object named Entertainment exists.
        GameObject gameObjectVitalBar = GameObject.Find("Entertainment");

        //Recuperar aburrimiento[Entertainment]
        if (gameObjectVitalBar != null)
        {
            VitalNeed vNeed = gameObjectVitalBar.GetComponent<VitalNeed>();
            vNeed.AddSeconds(150f);
        }
    }
}

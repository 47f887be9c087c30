/*
 * Lets the user drag an object with the mouse along one of several arrow handles. A left click is
 * tested against each arrow's collider bounds. A hit starts a coroutine that tints that arrow
 * yellow and sets the static movingPoint flag, which CameraControl reads to pause its camera
 * input. The coroutine then repositions myObject every frame until the button is released.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;

[System.Serializable]
public class ArrowScript : MonoBehaviour {

	public Transform myObject;
	public Transform[] myArrows;
	public float moveSpeed = 10;
	[System.NonSerialized]
	public static bool movingPoint;

	/// <summary>
	/// Puts this transform between newObject and its parent: this takes newObject's old parent,
	/// then newObject becomes this transform's child.
	/// </summary>
	public virtual void  AttachArrows ( GameObject newObject  ){transform.parent = newObject.transform.parent; newObject.transform.parent = transform; }

	public virtual void  Update (){if(Input.GetMouseButtonDown(0)) {if(myObject) {CheckClick(); } } }

	public virtual void  CheckClick (){var myRay = Camera.main.ScreenPointToRay(Input.mousePosition);
	foreach(var myArrow in myArrows) {
			if(myArrow.GetComponent<Collider>().bounds.IntersectRay(myRay)) {StartCoroutine(ArrowActive(myArrow)); } } }

	public virtual IEnumerator ArrowActive ( Transform arrow  ){var arrowColor = arrow.GetComponent<Renderer>().material.color;
		arrow.GetComponent<Renderer>().material.color = Color.yellow;
		movingPoint = true;
		var startPos = Input.mousePosition;
		var startObjectPos = myObject.position;
		// Screen-space unit direction of the arrow, found by projecting the collider centre and a
		// point 10 units along arrow.forward and normalising the difference.
		Vector3 arrowVec = (Camera.main.WorldToScreenPoint(arrow.GetComponent<Collider>().bounds.center + arrow.forward * 10) -Camera.main.WorldToScreenPoint(arrow.GetComponent<Collider>().bounds.center)).normalized;

		while(!Input.GetMouseButtonUp(0)) {
			// The position is rebuilt from startObjectPos each frame. The offset is the mouse's
			// pixel travel times the cosine between arrowVec and the drag direction (its y
			// measured from the screen top) times moveSpeed. A 100 px drag whose direction lines
			// up with arrowVec gives an offset of 1000 units along -forward.
			myObject.position = startObjectPos - arrow.forward * ((Input.mousePosition-startPos).magnitude*Vector3.Dot(arrowVec,(new Vector3(Input.mousePosition.x,Screen.height-Input.mousePosition.y,0)-new Vector3(startPos.x,Screen.height-startPos.y,0)).normalized)) * moveSpeed;
			yield return null; }

		movingPoint = false;

		arrow.GetComponent<Renderer>().material.color = arrowColor; }

	public virtual void  WakeKidsUp (){foreach(var someArrow in myArrows) {someArrow.gameObject.active = true; } }

	public virtual void  GoToSleep (){foreach(var someArrow in myArrows) {someArrow.gameObject.active = false; }
		gameObject.active = false; }

}

/*
 * A point marker that positions itself from 2D coordinates, switches its own and its children's
 * renderers on and off, and tests whether the mouse ray hits it. Update keeps the attached label
 * facing the camera just above the point. Red marks a selected point, and oldColor holds the color
 * to go back to, set by TurnOn or TurnOnOptional. CheckClick toggles selection, while
 * CheckClickFast only tests for a hit; PointControl.toWhite decides whether points that are missed
 * lose their red.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Point : MonoBehaviour {
	
	public float xSpot;
	public float ySpot;
	public int myType;
	public int id;
	public Color oldColor;
	public string myName = string.Empty;
	
	public Transform myTextObject;
	
	public virtual void  Update() {
		if (myTextObject) {
			// Looking at position plus camera forward makes the label face the same way as the
			// camera, so the text reads the right way round. The label sits 0.13 units along
			// camera up.
			myTextObject.LookAt(myTextObject.position + Camera.main.transform.forward);
			myTextObject.position = transform.position + Camera.main.transform.up * 0.13f;
		
			// The label stays red while the point is selected; any other color, including the grey
			// set by TurnOnOptional, becomes white on the next frame.
			if (myTextObject.GetComponent<Renderer>().material.color != Color.red)
				myTextObject.GetComponent<Renderer>().material.color = Color.white;
		}
	}
		
	//Moves each point to where it should be based on the values for x and y
	public virtual void  CreatePoint(int newID, int newX, int newY, int newType, string newName) {
		xSpot = newX; 
		ySpot = newY; 
		myType = newType;
		myName = newName;
		
		Vector3 position = transform.position;
		// Both axes are inverted at 300 input units per world unit. Example: newX 600 gives x = -2
		// + 2 = 0, and newY 300 gives y = -1 + 4 = 3; z is unchanged.
		position.x = -xSpot / 300f + 2;
		position.y = -ySpot / 300f + 4;
		transform.position = position;
		// The object's name becomes myName, and PointControl later uses that name as the label
		// text.
		transform.name = myName;
		id = newID;
	}
	
	//Turns the point on
	public virtual void  TurnOn() {	
		// The alpha of Color.blue (1) is kept, so the result is (0.1, 0.1, 1, 1).
		var onColor = Color.blue;
		onColor.r = 0.1f;
		onColor.g = 0.1f;
		onColor.b = 1.0f;
		
		GetComponent<Renderer>().enabled = true;

		// Every child must have a Renderer, because GetComponent is used without a null check.
		foreach (Transform myKids in transform) {
			myKids.GetComponent<Renderer>().enabled = true; 
			myKids.GetComponent<Renderer>().material.color = onColor;
		}
		
		GetComponent<Renderer>().material.color = onColor;
		oldColor = onColor;
	}
	
	//Turns the point on but with different color
	//for emphasis
	public virtual IEnumerator TurnOnOptional() {	
		// default(Color) has alpha 0, so only r, g and b are set to 0.7 and alpha stays 0.
		var onColor = default(Color);
		onColor.r = 0.7f;
		onColor.g = 0.7f;
		onColor.b = 0.7f;
		
		GetComponent<Renderer>().enabled = true;

		foreach (Transform myKids in transform) {
			myKids.GetComponent<Renderer>().enabled = true; 
			myKids.GetComponent<Renderer>().material.color = onColor;
		}
		
		GetComponent<Renderer>().material.color = onColor;
		// Waits one frame before coloring the label. EnablePointOptional starts this coroutine
		// before it creates the label and assigns myTextObject.
		yield return null;
		myTextObject.GetComponent<Renderer>().material.color = onColor;
		oldColor = onColor;
	}
	
	//Turns point off
	public virtual void  TurnOff () {				
		GetComponent<Renderer>().enabled = false;
		
		foreach (Transform myKids in transform) {
			myKids.GetComponent<Renderer>().enabled = false;
		}
		
		// The label is destroyed here; enabling the point again creates a new one.
		Destroy(myTextObject.gameObject);
	}
	
	//Checks if the point is being clicked on
	public virtual bool CheckClick() {
		// The hit test uses the axis-aligned bounds of each renderer, not the exact mesh shape.
		Ray theRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		var checkFor = false;
				
		if (GetComponent<Renderer>().bounds.IntersectRay(theRay))
			checkFor = true;
		
		foreach (Transform myKids in transform) {
			if (myKids.GetComponent<Renderer>().bounds.IntersectRay(theRay)) checkFor = true;
		}
	
		if (checkFor) {
			var wasRed = false;
			
			// Exact equality with Color.red decides whether this click selects or deselects the
			// point.
			if (GetComponent<Renderer>().material.color == Color.red)
				wasRed = true;
				
			if (!wasRed) {
				GetComponent<Renderer>().material.color = Color.red;
			
				foreach (Transform myKids in transform) {
					myKids.GetComponent<Renderer>().material.color = Color.red;
				}				
				
				myTextObject.GetComponent<Renderer>().material.color = Color.red;
				return true;                
			}
			else {
				GetComponent<Renderer>().material.color = oldColor;

				foreach (Transform myKids in transform) {
					myKids.GetComponent<Renderer>().material.color = oldColor;
				}

				myTextObject.GetComponent<Renderer>().material.color = oldColor;	
				return false;     
			}	
		}
		else{
			// toWhite is true when the click hit some enabled point. Points that were missed then
			// revert to oldColor, so clicking one point clears the others, while clicking empty
			// space leaves selections alone.
			if (PointControl.toWhite) {
					GetComponent<Renderer>().material.color = oldColor;
	
					foreach (Transform myKids in transform) {
						myKids.GetComponent<Renderer>().material.color = oldColor;
					}
					
					myTextObject.GetComponent<Renderer>().material.color = oldColor;	
			}
			return false;
		}
	}	
	
	//Functions like the above function, but does not change any colors
	public virtual bool CheckClickFast() {
		// Used first so that PointControl can set toWhite before any colors change.
		Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		if (GetComponent<Renderer>().bounds.IntersectRay(mouseRay)) return true;
		
		foreach (Transform myKids in transform) {
			if (myKids.GetComponent<Renderer>().bounds.IntersectRay(mouseRay)) return true;
		}
		
		return false;
	}
}

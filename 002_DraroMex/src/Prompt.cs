/*
 * A message popup that removes itself. init, reached by name through SendMessage, sets its text,
 * and OnAnimationEnd destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Britero;

public class Prompt : MonoBehaviour {
	public Prompt(){
	}

    public void init(String content)
    {
        this.transform.FindChild("txt_information").GetComponent<Text>().text = content;
    }

    private void OnAnimationEnd()
    {
        Destroy(this.gameObject);
    }
}

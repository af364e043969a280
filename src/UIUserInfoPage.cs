/*
 * Shows the logged-in user's profile as a column of edit labels and saves a changed name and
 * portrait to the server. constructLabel builds the labels, and label triggers record edits in the
 * newName and newPortrait flags. saveProfile sends those edits as a chain of callbacks, and
 * clearInfo destroys the labels and hides the page. isSaving and processMark cover the whole save
 * chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUserInfoPage : MonoBehaviour {

    /// <summary>
    /// Values strictly between None and Max are the label types, and their order sets the label
    /// order.
    /// </summary>
    public enum TypeSet: int
    {
        None = 0,
        Portrait = 1,
        Name = 2,
        School = 3,
        StepCount = 4,
        Max = 5
    };

	[Header ("Label Prefab")]
	public GameObject labelPrefab;
	public GameObject processMark;
	public RectTransform anchor;

	private bool newName = false;
	private string newNameString;

	private bool newPortrait = false;
	private string newPortraitPath;

	protected bool isSaving = false;

	protected List<UIEditLabel> m_LabelList = new List<UIEditLabel> ();
		
	/// <summary>
	/// Creates Portrait, Name, School and StepCount labels in that order, so m_LabelList[0] is the
	/// portrait label. Existing labels are not removed, so clearInfo must run before building
	/// again. With no logged-in user, the page is shown without labels.
	/// </summary>
	public void constructLabel() {
        gameObject.SetActive(true);

		newName = false;
		newPortrait = false;

		UserDataInfo dataInfo = StickmenNetwork.Instance.userDataManager.loginedUser;

        if (dataInfo == null)
        {
            return;
        }

		if (labelPrefab != null && anchor != null) {
			for (int i = (int)TypeSet.None + 1; i < (int)TypeSet.Max; i++) {
				GameObject label = Instantiate (labelPrefab, anchor);
				UIEditLabel editLabel = label.GetComponent<UIEditLabel> ();

				innerConstrcutLabel (editLabel, i, dataInfo);

				m_LabelList.Add (editLabel);
			}
		}
	}

	/// <summary>
	/// Only the name and portrait labels get onLabelTrigger; school and step count receive a null
	/// callback.
	/// </summary>
	private void innerConstrcutLabel(UIEditLabel label, int typeIndex, UserDataInfo user) {
		switch ((TypeSet)typeIndex) {
		case TypeSet.Name: {
			label.setBarContent (typeIndex, "昵称", user.friendlyName, null, onLabelTrigger);
		}
			break;
		case TypeSet.Portrait: {
			label.setBarContent (typeIndex, "头像", null, user.getPortraitImage(), onLabelTrigger);
		}
			break;
		case TypeSet.School: {
			label.setBarContent (typeIndex, "学校", user.schoolName, null, null);
		}
			break;
		case TypeSet.StepCount: {
			label.setBarContent (typeIndex, "室外行走步数", user.getStepCount().ToString (), null, null);
		}
			break;
		default:
			break;
		}
	}

	public void clearInfo() {
		foreach(UIEditLabel label in m_LabelList) {
			DestroyImmediate (label.gameObject);
		}
		newPortrait = false;
		newName = false;

		m_LabelList.Clear ();

		gameObject.SetActive (false);
	}

	/// <summary>
	/// Calls made while a save is running are ignored. The name goes first, and its callback then
	/// submits the portrait if one is pending; onUserDataSyncFinished ends the chain. With only a
	/// portrait change, the name step is skipped by passing Succeed directly.
	/// </summary>
	public void saveProfile() {
		if (isSaving) {
			return;
		}

		isSaving = true;
		processMark.SetActive (true);

		if (newName || newPortrait) {
			if (newName) {
				UserDataInfo dataInfo = StickmenNetwork.Instance.userDataManager.loginedUser;
				StickmenNetwork.Instance.onSubmitUserInfo (dataInfo, newNameString, onUserContentDataUpdateFinished);
			} else {
				onUserContentDataUpdateFinished (StickmenNetwork.RequestResult.Succeed);
			}
		} else {
			onUserDataSyncFinished (StickmenNetwork.RequestResult.Succeed);
		}
	}

	private void onUserContentDataUpdateFinished (StickmenNetwork.RequestResult resultCod) {
		if (newPortrait) {
			UserDataInfo dataInfo = StickmenNetwork.Instance.userDataManager.loginedUser;
			StickmenNetwork.Instance.onSubmitUserPortrait(dataInfo, newPortraitPath, onUserDataSyncFinished);
		} else {
			onUserDataSyncFinished (resultCod);	
		}	
	}

	/// <summary>
	/// Runs on success and failure alike, so pending edits are dropped either way and the page can
	/// save again.
	/// </summary>
	private void onUserDataSyncFinished(StickmenNetwork.RequestResult resultCode) {
		if (resultCode != StickmenNetwork.RequestResult.Succeed) {
			DoozyUI.UIManager.SendGameEvent ("SaveProfileFailed");
		}

		newPortrait = false;
		newName = false;
		isSaving = false;
		processMark.SetActive (false);
	}

	/// <summary>
	/// Ids outside the open range None..Max are ignored.
	/// </summary>
	private void onLabelTrigger(UIEditLabel label) {
		int type = label.idNum;

		if (type > (int)TypeSet.None && type < (int)TypeSet.Max) {
			switch ((TypeSet)type) {
			case TypeSet.Name: {
					newNameString = label.m_ContentText.text;
					newName = true;
			}
				break;
			case TypeSet.Portrait: {
					// The picker result comes back through setPortraitUpdate, which is passed both
					// as a delegate and as this GameObject's name with the method name.
					PlatformHelper.pickPortrait(setPortraitUpdate, gameObject.name, "setPortraitUpdate");
			}
				break;
			case TypeSet.School: {
				
			}
				break;
			case TypeSet.StepCount: {
				
			}
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// A null or empty path means nothing was picked and cancels any pending portrait change.
	/// Otherwise the path is kept for saveProfile and shown on the first label, which is the
	/// portrait label.
	/// </summary>
	public void setPortraitUpdate(string param) {
		UIEditLabel label = m_LabelList [0];
		if (string.IsNullOrEmpty(param)) {
			newPortrait = false;
		} else {
			newPortrait = true;
			newPortraitPath = param;
			label.setPortrait(param);
		}
	}
}

/*
 * Shows alerts one at a time from a first-in, first-out queue, and the head of the queue is the
 * alert on screen. CreateAlert enqueues a model and shows it only when no view is current. The
 * remove methods dequeue the head and show the next alert. Views are prefabs loaded from Resources
 * and parented under the model's parent, the navigation top canvas, or a canvas found by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlertViewController {
    private Queue<AlertModel> alertQueue;
    private AlertView currentView;

    public AlertViewController() {
        this.alertQueue = new Queue<AlertModel>();
    }

    public AlertView CurrentAlertView {
        get {
            return currentView;
        }
    }

    /// <summary>
    /// A view is created only when nothing is showing; otherwise the alert waits its turn, and is
    /// then shown under its parent when it has one.
    /// </summary>
    public void CreateAlert(AlertModel model) {
        alertQueue.Enqueue(model);
        if (currentView == null) {
            ShowAlert();
        }
    }

    /// <summary>
    /// Builds a model and hands it to the UIManager's controller rather than to this instance, so
    /// the shared queue is used.
    /// </summary>
    public void CreateAlert(string title, string description, AlertType alertTpye, List<string> buttonTitles, Action<bool> action = null) {
        AlertModel alertModel = new AlertModel();
        alertModel.alertType = alertTpye;
        alertModel.buttonTitles = buttonTitles;
        alertModel.buttonTapped = action;
        alertModel.description = description;
        alertModel.title = title;
        alertModel.path = "Prefabs/Alerts/AlertView";
        switch (alertTpye) {
            case AlertType.Information:
                alertModel.path = "Prefabs/Alerts/AlertView";
                // Information and Question alerts with no titles get a single localized,
                // upper-cased "Ok" button.
                if(buttonTitles == null || buttonTitles.Count == 0) {
                    alertModel.buttonTitles = new List<string>();
                    alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                }
                
                break;
            case AlertType.Question:
                alertModel.path = "Prefabs/Alerts/AlertView";
                if (buttonTitles == null || buttonTitles.Count == 0) {
                    alertModel.buttonTitles = new List<string>();
                    alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                }
                break;
        }
        // AlertView lays out Information (one button) and Confirmation (two). The other types are
        // shown as the one that fits the button titles given.
        if (alertTpye != AlertType.Information && alertTpye != AlertType.Confirmation)
            alertModel.alertType = alertModel.buttonTitles != null && alertModel.buttonTitles.Count > 1 ? AlertType.Confirmation : AlertType.Information;

        // For example, Question with no titles gains "Ok" and is shown as Information, while
        // Question with two titles becomes Confirmation.
        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }

    /// <summary>
    /// Clears currentView without destroying the view object, unlike RemoveAlertWithoutCallBack.
    /// </summary>
    public void RemoveAlert() {
        if (alertQueue.Count > 0) {
            alertQueue.Dequeue();
        }
        currentView = null;
        if (alertQueue.Count > 0) {
            ShowAlert();
        }
    }

    public void RemoveAlertWithoutCallBack() {
        // Expects an alert on screen: Dequeue throws on an empty queue, and currentView must be
        // set.
        alertQueue.Dequeue();
        GameObject.Destroy(currentView.gameObject);
        currentView = null;
        if (alertQueue.Count > 0) {
            ShowAlert();
        }
        OnBoardingView onBoardingView = GameObject.FindObjectOfType<OnBoardingView>();
        if(onBoardingView != null) {
            onBoardingView.spine_Kinght.GetComponent<MeshRenderer>().sortingOrder = 3;
        }
    }

    private void ShowAlert(Transform parent) {
        // Peek leaves the model queued while it is shown, which is why removal dequeues it.
        AlertModel alertModel = alertQueue.Peek();
        GameObject alertView = (GameObject)MonoBehaviour.Instantiate(Resources.Load(alertModel.path));
        // When UIManager or its top canvas is missing, the given parent is ignored and the view
        // goes under an object named TopCanvas, or else one named Canvas.
        if (UIManager.Instance == null ||  UIManager.Instance.UINatigationController == null || UIManager.Instance.UINatigationController.topCanvasTrans == null) {
            var topCanvas = GameObject.Find("TopCanvas");
            if (topCanvas == null) {
                topCanvas = GameObject.Find("Canvas");
            }
            var anotherCanvas = topCanvas.transform;
            alertView.transform.SetParent(anotherCanvas, false);

        } else {
            alertView.transform.SetParent(parent, false);
        }

        // Last sibling draws above the canvas's other children.
        alertView.transform.SetAsLastSibling();

        this.currentView = alertView.GetComponent<AlertView>();
        this.currentView.SetData(alertModel);
    }

    private void ShowAlert() {
        Transform parent = alertQueue.Peek().parent;
        ShowAlert(parent != null ? parent : UIManager.Instance.UINatigationController.topCanvasTrans);
    }
    /// <summary>
    /// Leaves currentView set, so a new alert still waits until the current one is removed.
    /// </summary>
    public void ClearAlertQueue() {
        alertQueue.Clear();
    }

    public int GetAlertQueueCount() {
        return alertQueue.Count;
    }
}

/*
 * Runs the car selection menu. It starts from the car stored in GameStateManager, or from the
 * first entry of CarSelector.Cars, and routes every change of car through updateSelectedCar. That
 * method swaps the 3D preview and refreshes the power, weight and attached-item panels. Next and
 * Previous step through CarSelector.Cars with wraparound, but they ignore clicks while changingCar
 * is set; updateSelectedCar sets it and scaleUpModel clears it once the new model has finished
 * growing. The play, shop and workshop buttons store the choice in shared state and load other
 * scenes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class MenuCarSelect : MonoBehaviour {

    #region UIelements
    [SerializeField] private Button OpenShopButton;
    [SerializeField] private Button OpenWorkshopButton;
    [SerializeField] private Text CarNameText;
    [SerializeField] private Button NextCarButton;
    [SerializeField] private Button PreviousCarButton;
    [SerializeField] private Button BackButton;
    [SerializeField] private Button PlayButton;
    [SerializeField] private Button PlayTunedButton;
    [SerializeField] private Button ShopButton;
    [SerializeField] private Button WorkshopButton;
    [SerializeField] private GameObject CarModelPosition;

    [SerializeField] private CarInfoView carInfoView;

    /// <summary>
    /// Serializable lets Unity store this nested class and show its labels as one group in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class CarInfoView
    {
        public Text CarPower;
        public Text CarPowerTuned;
        public Text CarWeight;
    }

    [SerializeField] private CarItemView carItemView;

    [Serializable]
    public class CarItemView
    {
        public GameObject ListTextItemPrefab;
        public Transform CarItemPanel;
        public Text NoItemsAttachedText;
    }
    #endregion

    /// <summary>
    /// The car on display, which updateSelectedCar keeps equal to
    /// GameStateManager.Instance.SelectedCar.
    /// </summary>
    private Car currentlySelectedCar;
    /// <summary>
    /// The preview instance created by the latest updateSelectedCar call; each change replaces it
    /// while the previous instance shrinks away.
    /// </summary>
    private Transform visibleCarModel;
    /// <summary>
    /// True from the start of updateSelectedCar until scaleUpModel finishes, so a second click
    /// cannot start a new swap mid-animation.
    /// </summary>
    private bool changingCar = false;
    /// <summary>
    /// Kept so the rotation of the outgoing model can be stopped when the car changes.
    /// </summary>
    private IEnumerator modelRotation;

    // Use this for initialization
    void Start ()
    {
        if (GameStateManager.Instance.SelectedCar != null)
        {
            currentlySelectedCar = GameStateManager.Instance.SelectedCar;
        }
        else
        {
            // First() throws on an empty sequence, so CarSelector.Cars must hold at least one car.
            currentlySelectedCar = CarSelector.Cars.First();
        }

        // Runs before any listener is attached and creates the first preview, since
        // visibleCarModel is still null.
        updateSelectedCar();

        // Back Button
        BackButton.onClick.AddListener(() =>
        {
            Application.LoadLevel(GameStateManager.MAIN_MENU);
        });

        // Button listeners
        PlayButton.onClick.AddListener(() =>
        {
            // Both play buttons store the car and the tuned flag before loading track select;
            // LoadingScreen later reads the same flag to pick its series label.
            GameStateManager.Instance.SelectedCar = currentlySelectedCar;
            GameStateManager.Instance.PlayWithTweakedCar = false;
            Application.LoadLevel(GameStateManager.TRACK_SELECT_MENU);
        });

        PlayTunedButton.onClick.AddListener(() =>
        {
            GameStateManager.Instance.SelectedCar = currentlySelectedCar;
            GameStateManager.Instance.PlayWithTweakedCar = true;
            Application.LoadLevel(GameStateManager.TRACK_SELECT_MENU);
        });

        ShopButton.onClick.AddListener(() =>
        {
            // Records this scene on NavigationStack before leaving for the shop or workshop.
            GameStateManager.NavigationStack.Add(GameStateManager.CAR_SELECT_MENU);
            Application.LoadLevel(GameStateManager.ITEM_SHOP_MENU);
        });

        WorkshopButton.onClick.AddListener(() =>
        {
            GameStateManager.NavigationStack.Add(GameStateManager.CAR_SELECT_MENU);
            Application.LoadLevel(GameStateManager.WORKSHOP_MENU);
        });

        // Car button listeners
        NextCarButton.onClick.AddListener(() =>
        {
            if (changingCar)
                return;

            // With three cars, index 2 is the last, so Next wraps to Cars[0]; any lower index
            // moves up by one.
            int index = CarSelector.Cars.IndexOf(currentlySelectedCar);
            if (index < CarSelector.Cars.Count - 1)
            {
                currentlySelectedCar = CarSelector.Cars[index + 1];
            }
            else
            {
                currentlySelectedCar = CarSelector.Cars.First();
            }

            updateSelectedCar();
        });

        PreviousCarButton.onClick.AddListener(() =>
        {
            if (changingCar)
                return;

            int index = CarSelector.Cars.IndexOf(currentlySelectedCar);
            // From the first car it wraps to the last; with three cars, index 0 goes to Cars[2].
            if (index == 0)
            {
                currentlySelectedCar = CarSelector.Cars[CarSelector.Cars.Count-1];
            }
            else
            {
                currentlySelectedCar = CarSelector.Cars[index - 1];
            }

            updateSelectedCar();
        });
    }

    private void updateSelectedCar()
    {
        Debug.Log("updateSelectedCar()");
        // Writing to shared state here means the car last shown stays selected whichever button
        // leaves the scene.
        GameStateManager.Instance.SelectedCar = currentlySelectedCar;
        changingCar = true;
        CarNameText.text = currentlySelectedCar.Name.ToUpper();

        if (visibleCarModel != null)
        {
            // Destroy the current object
            StopCoroutine(modelRotation);
            // The old model shrinks and is destroyed by its own coroutine while the new one grows,
            // so both can be visible for a few frames.
            StartCoroutine(scaleDownModel(visibleCarModel));
        }

        // Clear all the attached modifiers
        foreach (Transform child in carItemView.CarItemPanel)
        {
            // Unity defers Destroy to the end of the frame, so the children are still enumerable
            // during this loop.
            Destroy(child.gameObject);
        }

        // The prefab is looked up by the car's Prefab name under Resources/Prefabs/Cars.
        GameObject carModel = Instantiate(Resources.Load("Prefabs/Cars/" + currentlySelectedCar.Prefab)) as GameObject;
        visibleCarModel = carModel.transform;

        // Disable other cameras from rendering
        if (GameObject.Find("FirstPersonCamera") != null)
        {
            GameObject.Find("FirstPersonCamera").SetActive(false);
        }

        // The preview is a full car prefab, so the steps below switch off its anti-roll, control,
        // collision and gravity to keep it floating still at the display point.
        foreach (CarAntiRoll arb in visibleCarModel.GetComponents(typeof(CarAntiRoll)))
        {
            arb.enabled = false;
        }

        carInfoView.CarPower.text = currentlySelectedCar.UIHorsepower.ToString("0.0") + " HP";
        // Weight comes from the instance's Rigidbody mass, while power comes from the Car data.
        carInfoView.CarWeight.text = visibleCarModel.rigidbody.mass.ToString("0") + " KG";

        // Disable the car controller script
        visibleCarModel.GetComponent<CarController>().enabled = false;

        // Disable the box collider script
        visibleCarModel.GetComponent<BoxCollider>().enabled = false;

        // Disable the wheel colliders
        visibleCarModel.FindChild("WheelColliders").gameObject.SetActive(false);

        // Disable gravity
        visibleCarModel.rigidbody.useGravity = false;

        // Set to initial position
        visibleCarModel.position = CarModelPosition.transform.position;
        // Starts at 0.1 on each axis; scaleUpModel grows it from there towards UIModelScale.
        visibleCarModel.localScale = new Vector3(0.1f, 0.1f, 0.1f);


        // The handle is stored so that the next car change can stop this rotation.
        modelRotation = rotateModel(visibleCarModel);
        StartCoroutine(modelRotation);
        StartCoroutine(scaleUpModel(visibleCarModel, currentlySelectedCar.UIModelScale));

        // Get the attached modifiers for the car
        List<CarModifierItem> attachedModifiers = CarItemsXmlFunctions.LoadAttachedModifiers(currentlySelectedCar.TweakedId);

        // Items are loaded by the car's TweakedId, so this panel lists what is attached to the
        // tuned version of the car.
        if (attachedModifiers.Count > 0)
        {
            // Tuned power starts from the base horsepower; only EnginePower modifiers from all
            // attached items change it.
            float modifiedValue = currentlySelectedCar.UIHorsepower;
            List<CarModifierValue> enginePowerModifiers = new List<CarModifierValue>();

            // Hide text
            carItemView.NoItemsAttachedText.gameObject.SetActive(false);

            // Add each attached modifier
            foreach (CarModifierItem item in attachedModifiers)
            {
                GameObject text = Instantiate(carItemView.ListTextItemPrefab) as GameObject;
                Text textComponent = text.GetComponent<Text>();
                textComponent.text = "- " + item.Name.ToUpper();
                text.transform.SetParent(carItemView.CarItemPanel, false);

                // Add engine power modifiers to the list
                enginePowerModifiers.AddRange(item.Modifiers.FindAll((CarModifierValue obj) => obj.Target == CarModifierItem.ModifierTypes.EnginePower));
              
            }

       
        
            // Apply correct engine power modifiers in order
            if (enginePowerModifiers != null && enginePowerModifiers.Count > 0)
            {
                // List order matters because Add and Multiply do not commute: base 100 with +20
                // then x1.5 gives 180, while x1.5 then +20 gives 170. Effect types other than
                // these two are skipped.
                foreach (CarModifierValue modifier in enginePowerModifiers)
                {
                    if (modifier.EffectType == CarModifierValue.EffectTypes.Add)
                    {
                        modifiedValue += modifier.Value;
                    }
                    else if (modifier.EffectType == CarModifierValue.EffectTypes.Multiply)
                    {
                        modifiedValue *= modifier.Value;
                    }
                }

                carInfoView.CarPowerTuned.gameObject.SetActive(true);
                // Shows only the difference from base power; 100 raised to 180 reads +80.0 HP.
                carInfoView.CarPowerTuned.text = "+" + (modifiedValue - currentlySelectedCar.UIHorsepower).ToString("0.0") + " HP";
            }
            else
            {
                // Items are attached, but none of them touch engine power, so the tuned label is
                // hidden.
                carInfoView.CarPowerTuned.gameObject.SetActive(false);
            }
        }
        else
        {
            carInfoView.CarPowerTuned.gameObject.SetActive(false);
            carItemView.NoItemsAttachedText.gameObject.SetActive(true);
        }
    }

	// Update is called once per frame
	void Update ()
    {
        // Unity also reports the Android back key as Escape, so that key returns to the main menu
        // as well.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel(GameStateManager.MAIN_MENU);
        }
	}

    /// <summary>
    /// Turns the model about its own up axis at 25 degrees per second, independent of frame rate.
    /// The loop ends once the model is destroyed, because Unity's null comparison treats destroyed
    /// objects as null.
    /// </summary>
    IEnumerator rotateModel(Transform model)
    {
        while (model != null)
        {
            model.Rotate(Vector3.up * 25 * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Each frame it reads the current x scale and adds a tenth of targetScale to all three axes.
    /// The loop tests the value read before the latest step, so it stops one step after the read
    /// scale reaches the target. Only then does it clear changingCar and unblock Next and Previous.
    /// </summary>
    IEnumerator scaleUpModel(Transform model, float targetScale)
    {
        // Null check
        if (model == null)
        {
            yield return null;
        }

        int targetSteps = 10;
        float stepSize = targetScale / targetSteps;
        float currentScale = 0;

        while(currentScale < targetScale)
        {
            currentScale = model.localScale.x;  
            model.localScale = new Vector3(currentScale + stepSize, currentScale + stepSize, currentScale+ stepSize);
            yield return null;
        }

        changingCar = false;
    }

    /// <summary>
    /// The step is a tenth of the starting scale, so the model shrinks over about ten frames and is
    /// then destroyed.
    /// </summary>
    IEnumerator scaleDownModel(Transform model)
    {
        // Null check
        if (model == null)
        {
            yield return null;
        }

        float currentScale = model.localScale.x;
        int targetSteps = 10;
        float stepSize = currentScale/targetSteps;

        while(currentScale > 0)
        {
            currentScale = model.localScale.x;
            model.localScale = new Vector3(currentScale - stepSize, currentScale - stepSize, currentScale - stepSize);
            yield return null;
        }

        Destroy(model.gameObject);
    }

    void OnDrawGizmos()
    {
    }
}

/*
 * Chooses and spawns the car for a track and passes it to the user interface and the camera. In
 * Awake, a track with a fixed car activates the scene object named by CarName. Otherwise the car
 * selected in GameStateManager, or id 1, is loaded from a prefab. The car list is parsed once from
 * the CarsInfo XML resource and cached. Before a new car is spawned the old one is destroyed, and
 * the chosen Car record is then set on the new car's CarController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;


public class CarSelector : MonoBehaviour {

    GameObject activeCar;
    public string CarName;
    public bool TrackWithFixedCar;
    int defaultCarId = 1;
    static List<Car> cars;

    public static List<Car> Cars
    {
        get {
            if (cars == null)
            {
                cars = getAllCars();
                return cars;
            }
            else return cars;
        }
    }


    // Use this for initialization

    void Awake () {
        
        // Awake still runs when this component is disabled, so the check stops spawning in that
        // case.
        if (!gameObject.GetComponent<CarSelector>().enabled)
            return;

        // if track has fixed car, create it
        if (!TrackWithFixedCar)
        {
            if(GameStateManager.Instance.SelectedCar != null)
            {
                // IdToUse gives the tweaked id when the global flag is on, and CreateCar matches
                // either id field.
                CreateCar(GameStateManager.Instance.SelectedCar.IdToUse.ToString());
            }
            else
            {
                CreateCar("1");
            }
        }
        else
        {
            CreateCar(CarName);
        }
        

    }

    void Start()
    {
    }

    public void CreateCar(string carIdentifier)
    {
        // A fixed car must already be an active scene object with that name, because
        // GameObject.Find skips inactive objects and a null result throws on SetActive.
        if (TrackWithFixedCar && carIdentifier.Length > 0)
        {
            activeCar = GameObject.Find(carIdentifier);
            activeCar.SetActive(true);
            GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>().changeCar(activeCar);
            GameObject.Find("GeneralScriptsObject").GetComponent<CameraManager>().changeCar(activeCar);
            getActiveCarScript().CarInfo = new Car(0, 1000, "Fixed car", string.Empty, carIdentifier);
            return;
        }
        // check if car identifier is id or name
        else if (carIdentifier != null && carIdentifier.Length > 0)
        {
            int id;
            // A numeric identifier matches either id field, and the first car in file order wins;
            // any other string matches the prefab or display name. Example: "3" loads the first
            // car whose Id or TweakedId is 3.
            if (Int32.TryParse(carIdentifier, out id))
            {
                setActiveCar(Cars.Find(obj => obj.Id == id || obj.TweakedId == id));
            }
            else
            {
                setActiveCar(Cars.Find(obj => obj.Prefab == carIdentifier || obj.Name == carIdentifier));
            }
        }
        else
        {
            // A null or empty identifier falls back to the default id.
            Debug.LogWarning("No car set. Defaulting to " + defaultCarId);
            setActiveCar(Cars.Find(obj => obj.Id == defaultCarId || obj.TweakedId == defaultCarId));
        }
    }
    
    /// <summary>
    /// A null car, as when no entry matches, throws after any existing car has already been
    /// destroyed, leaving no active car.
    /// </summary>
    public void setActiveCar(Car car)
    {
        if (activeCar != null)
        {
            // The old car is reset and deactivated first, because Destroy only takes effect after
            // the current frame's update.
            activeCar.GetComponent<CarController>().resetCarPosition();
            activeCar.SetActive(false);
            Destroy(activeCar);
        }

        if (car != null)
        {
            // The prefab path is Prefabs/Cars/ plus the record's prefab name; if the load returns
            // null, Instantiate fails.
            GameObject loadedCar = (GameObject)Instantiate(Resources.Load("Prefabs/Cars/" + car.Prefab));
            activeCar = loadedCar;
            activeCar.SetActive(true);

            GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>().changeCar(activeCar);
            GameObject.Find("GeneralScriptsObject").GetComponent<CameraManager>().changeCar(activeCar);
            getActiveCarScript().CarInfo = car;
        }
        else
        {
            throw new UnityException("No car to instantiate");
        }
    }

    public GameObject getActiveCar()
    {
        return activeCar;
    }

    /// <summary>
    /// Throws if no car has been created yet.
    /// </summary>
    public CarController getActiveCarScript()
    {
        return activeCar.GetComponent<CarController>();
    }

    // Update is called once per frame
   void Update(){}

    /// <summary>
    /// Missing or malformed XML is logged and gives an empty list. Values that fail to parse use
    /// the fallbacks passed here: -1 for ids, 10 for UI scale and 30 for horsepower. A car lacking
    /// an element keeps 0 or null for that field.
    /// </summary>
    static List<Car> getAllCars()
    {
        List<Car> carlist = new List<Car>();
        TextAsset carsXml = (TextAsset)Resources.Load("Prefabs/Cars/CarsInfo");
        XDocument doc = new XDocument();

        try
        {
            doc = XDocument.Parse(carsXml.text);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        var carDatas = from cardata in doc.Descendants("car") select cardata;


        foreach (var carData in carDatas)
        {
            Car c = new Car();
            foreach (var data in carData.Elements())
            {
                if (data.Name == "id")
                    c.Id = Utils.SafeParseInt(data.Value, -1);
                if (data.Name == "tweaked_id")
                    c.TweakedId = Utils.SafeParseInt(data.Value, -1);
                if (data.Name == "name")
                    c.Name = data.Value;
                if (data.Name == "prefab")
                    c.Prefab = data.Value;
                if (data.Name == "description")
                    c.Description = data.Value;
                if (data.Name == "ui_model_scale")
                    c.UIModelScale = Utils.SafeParseFloat(data.Value, 10);
                if (data.Name == "ui_horsepower")
                    c.UIHorsepower = Utils.SafeParseFloat(data.Value, 30);
            }
            carlist.Add(c);
        }

        return carlist;
    }
}

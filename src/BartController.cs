/*
 * Models thermals as stacks of disk-shaped clones of this object, plus one bird circling each
 * thermal. InitializeThermals must run first; it creates the disk and bird pools that every other
 * method indexes. setNewThermals draws a new wind, reads the counts from sliders, hides every disk
 * and lays out thermal 0 at this object and the rest at random. getLift sums the disks whose
 * height band contains a point. setVisible shows the disks, and moveBirds advances the birds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BartController : MonoBehaviour
{
    public Slider WindMinSlider;
    public Slider WindMaxSlider;
    public Slider NumThermalsSlider;
    public Slider NumStepsSlider;


    public Vector3 Wind = new Vector3(1, 0, 0);
    /// <summary>
    /// Counts in use, set from sliders; they index arrays sized by MAX_NUM_THERMALS and
    /// MAX_NUM_DISKS.
    /// </summary>
    public int NUM_THERMALS = 5;
    public int NUM_DISKS = 6;

    public struct DiskRef
    {
        /// <summary>
        /// Per disk index: the lift at the disk's centre and the disk object.
        /// </summary>
        public float[] LiftByDisk;
        public GameObject[] DiskObjects;
    };

    public struct BartType
    {
        public bool Active;
        public float MaxLift;
        public DiskRef DiskContainer;
        public GameObject Bird;
        /// <summary>
        /// Bird offset from the top disk before rotation by BirdAngle; its x is the orbit radius.
        /// </summary>
        public Vector3 Bart2Bird;
        public float BirdAngleSpeed;
        public float BirdAngle;
    };

    /// <summary>
    /// Height of the top disk of thermal 0.
    /// </summary>
    public float top;
    public BartType[] Thermals = new BartType[MAX_NUM_THERMALS];
    public const int MAX_NUM_THERMALS = 10;
    public const int MAX_NUM_DISKS = 10;
    public Vector3 DebugVector;
    public bool Visible = true;
    public bool ThermalsCreated = false;
    public GameObject BirdTemplate;
    public Vector3 DebugVector1;
    public Vector3 DebugVector2;
    public float Debug1;
    public float Debug2;
    public float WindSpeed;
    public float WindDirection;

    /// <summary>
    /// Turns each bird by its angular speed in degrees per call around its thermal's top disk. The
    /// sign of the speed chooses the heading offset and a 30 degree bank.
    /// </summary>
    public void moveBirds()
    {
        for (int i = 0; i < NUM_THERMALS; i++)
        {
            Thermals[i].BirdAngle += Thermals[i].BirdAngleSpeed;
            Vector3 BirdOffset = Quaternion.Euler(0f, Thermals[i].BirdAngle, 0f) * Thermals[i].Bart2Bird;
            Thermals[i].Bird.transform.position = Thermals[i].DiskContainer.DiskObjects[NUM_DISKS - 1].transform.position + BirdOffset;
            float HeadingOffset, Bank;
            if (Thermals[i].BirdAngleSpeed > 0)
            {
                HeadingOffset = 180;
                Bank = -30f;
            }
            else
            {
                HeadingOffset = 0;
                Bank = 30f;
            }
            Thermals[i].Bird.transform.rotation = Quaternion.Euler(0, Thermals[i].BirdAngle + HeadingOffset, Bank);
        }
    }
    void setBirdProperties(int Counter)
    {
        // The orbit radius is 0.4 of the top disk's width; start angle, speed (0.8 to 1.2) and
        // direction are random.
        float OrbitRadius = Thermals[Counter].DiskContainer.DiskObjects[(NUM_DISKS - 1)].transform.localScale.x * 0.4f;
        Thermals[Counter].BirdAngle = UnityEngine.Random.Range(0f, 360f);
        Thermals[Counter].Bart2Bird = new Vector3(OrbitRadius, 0, 0);
        Thermals[Counter].BirdAngleSpeed = UnityEngine.Random.Range(0.8f, 1.2f);
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            Thermals[Counter].BirdAngleSpeed *= -1;
        }
    }

	public int setNewThermals(bool SetAll)
	{
        float Diameter;
        float HeightStep;
        float MaxLiftHere;
        Vector3 ThermalCenter;
        Vector3 DiskScale;
        Vector3 Position;
        Vector3 WindHere;
        Vector3 WindDriftXZ = new Vector3(0, 0, 0);

        // The wind speed lies between the two sliders, and the direction is random about the
        // vertical axis.
        WindSpeed=UnityEngine.Random.Range(WindMinSlider.value, WindMaxSlider.value);
        WindDirection = UnityEngine.Random.Range(0f, 360f);
        Wind = new Vector3(WindSpeed, 0, 0);
        Wind = Quaternion.Euler(0f, WindDirection, 0f) * Wind;

        NUM_THERMALS = (int)NumThermalsSlider.value;
        NUM_DISKS = (int)NumStepsSlider.value;
        int EndValue;
        if (SetAll == true)
            EndValue = NUM_THERMALS;
        else
            EndValue = 1;
        // Every pooled disk is hidden and every thermal made inactive first. This method never
        // shows disks; setVisible does.
        for (int i = 0; i < MAX_NUM_THERMALS; i++)
        {
            Thermals[i].Active = false;
            for (int j = 0; j < MAX_NUM_DISKS; j++)
            {
                Thermals[i].DiskContainer.DiskObjects[j].SetActive(false);
            }
        }
        for (int i = 0; i < EndValue; i++)
        {
            Thermals[i].Active = true;
            if (i==0)
            {
                // Thermal 0 uses this object's position, scale x as its diameter, scale y as its
                // total height, and a lift of 5.
                ThermalCenter = this.gameObject.transform.position;
                Diameter = this.gameObject.transform.localScale.x;
                HeightStep = this.gameObject.transform.localScale.y;
                MaxLiftHere = 5;
            }
			else
			{
				float Distance;
				do
				{
                    ThermalCenter = new Vector3(UnityEngine.Random.Range(-600f, 600f), UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(-600f, 600f));
                    Diameter = UnityEngine.Random.Range(40f, 150f);
                    HeightStep = UnityEngine.Random.Range(50f, 100f);
                    MaxLiftHere = UnityEngine.Random.Range(2f, 6f);
                    Vector3 Distance3 = ThermalCenter - this.gameObject.transform.position;
                    Vector3 Distance2 = new Vector3(Distance3.x, 0, Distance3.z);
                    // Candidates are redrawn until Distance is at least 0. For example, with this
                    // object 20 wide and a Diameter of 100, the horizontal distance must reach
                    // 182.
                    Distance = Distance2.magnitude - 2.0f + this.gameObject.transform.localScale.x - 2 * Diameter;
                } while (Distance < 0);
            }
            HeightStep /= NUM_DISKS;
            for (int j = 0; j < NUM_DISKS; j++)
            {
                // Lift and diameter grow before each disk is set, so a lift of 5 gives 6, 7.2,
                // 8.64 and so on, and each diameter is 1.3 times the one below.
                MaxLiftHere *= 1.2f;
                Diameter *= 1.3f;
                Thermals[i].DiskContainer.LiftByDisk[j] = MaxLiftHere;
                DiskScale = new Vector3(Diameter, HeightStep, Diameter);
                Thermals[i].DiskContainer.DiskObjects[j].transform.localScale = DiskScale;
                // Integer division centres the stack. With 6 disks, j − 3 runs from −3 to 2, so
                // disks sit 2 × HeightStep apart, from 6 steps below the centre to 4 above.
                Position = new Vector3(ThermalCenter.x, ThermalCenter.y + ((j - NUM_DISKS / 2)) * 2 * HeightStep, ThermalCenter.z);
                if (j == 0)
                {
                    WindDriftXZ = new Vector3(0, 0, 0);
                }
                else
                {
                    // Each disk above the first sits a further 4 × Wind × HeightStep / lift
                    // downwind, so disks with more lift lean less.
                    WindHere = 2 * getWind(Position, false);
                    WindDriftXZ += 2 * WindHere * HeightStep / MaxLiftHere;
                }
                Position += WindDriftXZ;
                Thermals[i].DiskContainer.DiskObjects[j].transform.position = Position;
                if ((i == 0) && (j == (NUM_DISKS - 1)))
                {
                    top = Position.y;
                }

            }


        }
        for (int i=0;i< NUM_THERMALS;i++)
        {
            setBirdProperties(i);
        }


        return 0;
	}

	/// <summary>
	/// Builds the pools only once: for every slot, one bird clone and MAX_NUM_DISKS hidden clones
	/// of this object. Later calls only return NUM_THERMALS.
	/// </summary>
	public int InitializeThermals()
	{
        if (ThermalsCreated == false)
		{
            ThermalsCreated = true;
            for (int i = 0; i < MAX_NUM_THERMALS; i++)
            {
                Thermals[i].Active = false;
                Thermals[i].MaxLift = 6;
                Thermals[i].Bird = Instantiate(BirdTemplate);
                Thermals[i].DiskContainer.DiskObjects = new GameObject[MAX_NUM_DISKS];
                Thermals[i].DiskContainer.LiftByDisk = new float[MAX_NUM_DISKS];
                for (int j = 0; j < MAX_NUM_DISKS; j++)
                {
                    Thermals[i].DiskContainer.DiskObjects[j] = Instantiate(this.gameObject);
                    // The clone's copy of this script stays off, so its Start does not hide the disk.
                    Thermals[i].DiskContainer.DiskObjects[j].GetComponent<BartController>().enabled = false;
                    Thermals[i].DiskContainer.DiskObjects[j].SetActive(false);
                }
            }
        }
        return NUM_THERMALS;
	}

    public Vector3 getWind(Vector3 Where, bool useThermals=false)
    {
        // Returns Wind as last set by setNewThermals, the same vector for any position.
        return Wind;
    }

    /// <summary>
    /// Adds the lift of each active thermal among the first NUM_THERMALS, so overlapping thermals
    /// add up.
    /// </summary>
    public float getLift(Vector3 Where)
    {
        int i;
        float OutputValue = 0;
        for (i = 0; i < NUM_THERMALS; i++)
        {
            if (Thermals[i].Active)
                OutputValue += getLiftPerThermal(Where, Thermals[i].DiskContainer);
        }
        return OutputValue;
    }

    float getLiftPerThermal(Vector3 Where, DiskRef MyThermal)
    {
        int i;
        float OutputValue = 0;
        float Dist, Radius, LiftHere;
        for (i = 0; i < NUM_DISKS; i++)
        {
            LiftHere = 0;
            // A disk counts when the point lies within its scale y above or below the disk's
            // centre, so neighbouring bands can overlap and add.
            if ((Where.y < (MyThermal.DiskObjects[i].transform.position.y + MyThermal.DiskObjects[i].transform.localScale.y)) && (Where.y > (MyThermal.DiskObjects[i].transform.position.y - MyThermal.DiskObjects[i].transform.localScale.y)))
            {
                float x = Where.x - MyThermal.DiskObjects[i].transform.position.x;
                float z = (Where.z - MyThermal.DiskObjects[i].transform.position.z);
                Dist = Mathf.Sqrt(x * x + z * z);
                Radius = MyThermal.DiskObjects[i].transform.localScale.x / 2;
                // Inside the radius, lift falls linearly from the centre but is capped at 80%, so
                // it stays flat out to 0.2 R. With FullLift 6 that is 4.8, falling to 3 at half
                // the radius.
                if (Dist <= Radius)
                {
                    float FullLift = MyThermal.LiftByDisk[i];
                    LiftHere = FullLift * (1.0f - Dist / (Radius));
                    if (LiftHere > (FullLift * 0.8f))
                    {
                        LiftHere = (FullLift * 0.8f);
                    }
                }
                if ((Dist > Radius) && (Dist < (Radius * 1.3f)))
                {
                    // Outside the radius, out to 1.3 R, a ring term applies instead, lowest (-2)
                    // at 1.15 R and 0 at both ends.
                    LiftHere = 2 * (-1 + Mathf.Abs(Dist - Radius * 1.15f) / (Radius * 0.15f));
                }

                // The top disk fades with height: the factor is 1 at the lower edge of its band,
                // 0.5 at its centre and 0 at the upper edge.
                if (i == (NUM_DISKS - 1))
                {
                    LiftHere *= (((MyThermal.DiskObjects[i].transform.position.y - Where.y) / MyThermal.DiskObjects[i].transform.localScale.y) + 1) / 2;
                }
                OutputValue += LiftHere;
            }
        }
        return OutputValue;
    }


    public void setVisible()
    {
        setVisible(Visible);
    }
    /// <summary>
    /// Birds follow only Active, while disks need both Active and Visible. The parameter hides the
    /// field; setVisible() passes the field.
    /// </summary>
    public void setVisible(bool Visible)
    {
        for (int i = 0; i < NUM_THERMALS; i++)
        {
            Thermals[i].Bird.SetActive(Thermals[i].Active);
            for (int j = 0; j < NUM_DISKS; j++)
            {
                bool SetTo = ((Thermals[i].Active) & Visible);
                Thermals[i].DiskContainer.DiskObjects[j].SetActive(SetTo);
            }
        }
    }
    public void toggleVisible()
    {
        Visible = Visible ^ true;
        setVisible(Visible);
    }


    // Start is called before the first frame update
    void Start()
    {
        // The original object is hidden at start, so only its clones appear as disks.
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

	/// <summary>
	/// Each handler keeps min ≤ max by moving the other slider.
	/// </summary>
	public void WindMinSliderChanged()
	{
        if (WindMinSlider.value > WindMaxSlider.value)
            WindMaxSlider.value = WindMinSlider.value;
    }
	public void WindMaxSliderChanged()
	{
        if (WindMinSlider.value > WindMaxSlider.value)
            WindMinSlider.value = WindMaxSlider.value;
    }



}

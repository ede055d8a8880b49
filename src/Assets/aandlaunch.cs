/*
 * Drives a catapult arm by setting the parent's local Z angle. Setting launch starts a swing from
 * -90 to 90 degrees over timeforlaunching seconds, and a copy of the held projectile is released
 * at 60 degrees. The arm then swings back from 90 to -90 over timeforreturning seconds and shows
 * the held projectile again. Timing uses TickCount milliseconds.
 */
using UnityEngine;

public class aandlaunch : MonoBehaviour
{

    void Start()
    {

    }

    /// <summary>
    /// Returns the arm to idle without moving it, so the next launch request starts a fresh swing.
    /// </summary>
    public void reset(){
        launch = false;
        launching = false;
        armisreturning = false;
        timelaunching = 0;
        timereturning = 0;
        projectile.SetActive(true);
    }

    void FixedUpdate()
    {
        // nur launch oder arretun nciht mehrfach. 
        if((armisreturning | launching) & launch){
            launch = false;
        }
        // simuliert eine Federspanhung vor dem Schuss und ein öffnen danach.
        if(!armisreturning && launch){
            
            if(!launching){
                timelaunching = System.Environment.TickCount;
                launching = true;
            }
            launch = false;
        }
        //Arm für 2s zu seiner Ausgangsposition führen.
        if(armisreturning){
            // This is degrees per second. With the default 2 s it is 90, so after 1 s the angle is
            // 90 - 90 = 0.
            float sec_verschiebung = (float)180/timeforreturning;
            int systime = System.Environment.TickCount - timereturning; //ticksSinceLaunch
            float seconds = (float)systime/1000;
            if(seconds > timeforreturning) seconds =timeforreturning;
            Quaternion q = transform.parent.gameObject.transform.localRotation;
            Quaternion u = new Quaternion();
            u.eulerAngles = new Vector3(q.x, q.y, 90 - seconds*sec_verschiebung);
            transform.parent.gameObject.transform.localRotation = u;
            if(seconds >= timeforreturning){
                armisreturning = false;
                projectile.SetActive(true);
            }
        }
        //Arm von Ausgangsposition nach oben zu bringen.
        if(launching){
            // With the default 0.2 s this is 900 degrees per second, so the angle reaches 60 after
            // about 0.167 s.
            float sec_verschiebung = (float)180/ timeforlaunching;
            int systime = System.Environment.TickCount - timelaunching; //ticksSinceLaunch
            float seconds = (float)systime/1000;
            if(seconds > timeforlaunching) seconds =timeforlaunching;
            Quaternion q = transform.parent.gameObject.transform.localRotation;
            Quaternion u = new Quaternion();
            float winkel = -90 + seconds * sec_verschiebung;
            u.eulerAngles = new Vector3(q.x, q.y, winkel);
            // The held projectile is hidden right after the copy is made, so only one copy is made
            // per swing.
            if(winkel >= 60 & projectile.activeSelf ){ //wenn Winkel von 60 Grad reicht, um die Projectille wegzuschießen. 
                GameObject currentProjectile = Instantiate(projectile, projectile.transform.position, projectile.transform.rotation);        
                currentProjectile.transform.SetParent(projectilesparents.transform);
                currentProjectile.GetComponent<Rigidbody>().isKinematic = false;
                currentProjectile.GetComponent<Rigidbody>().AddForce(transform.parent.transform.right * projectileSpeed);
                projectile.SetActive(false);
            }
            transform.parent.gameObject.transform.localRotation = u;
            // The return timer starts at the current tick, so the arm swings straight back.
            if(seconds >= timeforlaunching){
                launching = false;
                armisreturning = true;
                timereturning = System.Environment.TickCount;
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    public float timeforlaunching = 0.2f; // tension and detension //Zeit für den Schussvorgang
    public float timeforreturning = 2f; // manuell getuned  
    public bool launch;
    public bool launching;
    public bool armisreturning;

    /// <summary>
    /// These hold TickCount values in milliseconds from the start of each phase.
    /// </summary>
    public int timelaunching;
    public int timereturning;

    public float projectileSpeed = 0;
    public GameObject projectile;
    public GameObject projectilesparents;



}

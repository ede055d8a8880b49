using UnityEngine;

public class Shoot : MonoBehaviour
    
{
    public GameObject projectile;
    public float projectileSpeed = 2500;
    public bool countdownUp = false;
    public float countdown;

    // Start is called before the first frame update
    void Start()
    {
        countdown = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void Shooting(){

        // wenn count down fertig ist, wird geschossen

        if(!countdownUp) {
            GameObject currentProjectile = Instantiate(projectile, transform.position, transform.rotation);
            currentProjectile.GetComponent<Rigidbody>().AddForce(transform.forward * projectileSpeed);
            countdownUp = true;
            // Each projectile is removed 3 seconds after firing, hit or not.
            Destroy(currentProjectile, 3f);
        } 
        // wenn der cooldown noch nciht fertig ist, dann wird er runtergezählt. 
        if (countdownUp) {
            countdown += Time.deltaTime;
            if(countdown >= 3f) {
                countdownUp = false;
                countdown = 0f;
            }
        }
    }
}

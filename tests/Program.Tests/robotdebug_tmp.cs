using System.Collections.Generic;
using UnityEngine;
using Xunit;
public class robotdebugtmp
{
	[Fact]
	public void robottests_debug()
	{
		app.signedin("3");
		string o = app.load(3);
		Assert.True(app.until(() => !talsaromain.interactdisabled, 600));
		GameObject g = RLD.RTPrefabLibDb.Get.SpawnPrefab("mBot");
		o += app.run("wait 0.1");
		RLD.RTObjectSelection.Get.SetSelectedObjects(new List<GameObject> { g }, false);
		o += app.run("wait 0.1");
		talsaromain t = Object.FindObjectOfType<talsaromain>();
		o += "\nsel=" + RLD.RTObjectSelection.Get.SelectedObjects.Count + " tsel=" + (talsaromain.selectedObjects == null ? -1 : talsaromain.selectedObjects.Count) + " mon=" + g.GetComponent<msystem>().monitoredios + " idis=" + talsaromain.interactdisabled + " pm=" + talsaromain.playermode + " ch=" + (typeof(RLD.RTObjectSelection).GetField("Changed", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(RLD.RTObjectSelection.Get) != null) + " iosparent=" + g.GetComponent<msystem>().ios.transform.parent.name;
		System.IO.File.WriteAllText("/tmp/robotdebug.txt", o);
	}
}

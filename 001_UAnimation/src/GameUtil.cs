/*
 * Shows a localized native dialog asking whether to exit; the positive button quits the
 * application and the negative button does nothing.
 */
using MS.NativeDialog;
using UnityEngine;
using XLocalize;

public class GameUtil
{
	
	public static void DisplayExitDialog()
	{


		NativeDialogManager.Display(new DialogDisplayOptions{
			title = Localize.GetValue ("message"),
			message = Localize.GetValue ("exitGame"),
			positiveLabel = Localize.GetValue ("ok"),
			negativeLabel = Localize.GetValue ("cancel"),
			onPositive = () =>
			{
				Application.Quit();
			},
			onNegative = () =>{
                
            }
		});

	}
}

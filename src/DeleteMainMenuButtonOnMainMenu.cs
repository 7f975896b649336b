/*
 * On Start, tells the assigned main menu to destroy its main-menu button.
 */
using Photon.Pun;
using UnityEngine;

public class DeleteMainMenuButtonOnMainMenu : MonoBehaviour
{
   public MainMenu mainMenu;

   public void Start(){
       mainMenu.DestroyMainMenuButton();
   }
}

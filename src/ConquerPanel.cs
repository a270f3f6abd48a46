/*
 * Tab panel using only the shared MainViewSubPanel sizing and padding fields.
 */
using UnityEngine;

public class ConquerPanel : MainViewSubPanel
{}

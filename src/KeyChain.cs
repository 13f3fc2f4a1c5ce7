/*
 * An empty class that declares no fields, properties or methods.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Random = UnityEngine.Random;

public class KeyChain
{
}

using System.Net;
using UnityEngine;
 
/// <summary>
/// Mono ships without the root certificates, so its HTTPS requests fail validation. This accepts
/// the server's certificate as it is.
/// </summary>
public class MonoHttpsWorkaround : MonoBehaviour
{
	void Awake()
	{
#pragma warning disable SYSLIB0014
		ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
#pragma warning restore SYSLIB0014
	}
}

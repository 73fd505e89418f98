/*
 * Holds an error reply's timestamp, status code, error text and path.
 */
using UnityEngine;

public class ErrorJson
{
    public string timestamp;
    public int status;
    public string error;
    public string path;
}

/*
 * Result wrapper holding data, a success flag, an HTTP status and errors. Private setters mean
 * state changes only through the fluent methods, each of which returns the same instance.
 */
using System.Collections.Generic;
using System.Net;

namespace BravaTia.Shared.Domain;

public class ServiceResult<T>
{
    public T Data { get; private set; }
    
    public bool Success { get; private set; }
    
    public HttpStatusCode HttpStatus { get; private set; }
    
    public List<string> Errors { get; private set; }

    /// <summary>
    /// Starts with an empty error list and Success false; FailResult(string) appends to that list,
    /// so build instances through Create.
    /// </summary>
    public static ServiceResult<T> Create() => new() { Errors = new List<string>() };

    public ServiceResult<T> SuccessResult(T data, HttpStatusCode returnStatusCode = HttpStatusCode.OK)
    {
        Success = true;
        HttpStatus = returnStatusCode;
        Data = data;
        return this;
    }

    /// <summary>
    /// Replaces the error list instead of appending to it, and leaves Data as it was.
    /// </summary>
    public ServiceResult<T> FailResult(List<string> errors, HttpStatusCode returnStatusCode = HttpStatusCode.InternalServerError)
    {
        Success = false;
        HttpStatus = returnStatusCode;
        Errors = errors;
        return this;
    }

    public ServiceResult<T> FailResult(string error, HttpStatusCode returnStatusCode = HttpStatusCode.InternalServerError)
    {
        Success = false;
        HttpStatus = returnStatusCode;
        Errors.Add(error);
        return this;
    }
    
    /// <summary>
    /// Two errors "a" and "b" give "a, b".
    /// </summary>
    public string ErrorsToString() => string.Join(", ", Errors);
}

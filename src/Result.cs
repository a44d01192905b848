/*
 * Carries either a success value or an error value, tagged by a flag that only the constructors
 * set. Callers test IsOk or IsErr, extract with Unwrap or UnwrapErr, or branch with the sync and
 * async Handle overloads, each of which runs exactly one of its two callbacks.
 */
using System;
using System.Threading.Tasks;
using Elnebex.Lib.Types;

namespace Elnebex.Lib;

public struct Result<TOk, TErr>
{
    private readonly TOk _ok;
    private readonly TErr _err;
    /// <summary>
    /// A default(Result) leaves this false, so an uninitialised instance reads as an error whose
    /// Err is the default of TErr.
    /// </summary>
    private readonly bool _isOk;

    public TOk Ok => _ok;
    public TErr Err => _err;

    public Result(TOk ok)
    {
        _ok = ok;
        _err = default!;
        _isOk = true;
    }

    public Result(TErr err)
    {
        _ok = default!;
        _err = err;
        _isOk = false;
    }

    public bool IsOk => _isOk;
    public bool IsErr => !_isOk;

    public TOk Unwrap()
    {
        if (IsOk)
        {
            return _ok;
        }

        // The error's ToString text goes into the exception message, whereas the Ok and Err
        // properties return the inactive side's default without throwing.
        throw new InvalidOperationException($"Cannot unwrap an error result: {_err}");
    }

    public TErr UnwrapErr()
    {
        if (IsErr)
        {
            return _err;
        }

        throw new InvalidOperationException($"Cannot unwrap an ok result: {_ok}");
    }

    public void Handle(Action<TOk> ok, Action<TErr> err)
    {
        if (IsOk)
        {
            ok(_ok);
            return;
        }

        err(_err);
    }

    public TResult Handle<TResult>(Func<TOk, TResult> ok, Func<TErr, TResult> err)
    {
        return IsOk ? ok(_ok) : err(_err);
    }

    public async ValueTask HandleAsync(
        Func<TOk, ValueTask> ok,
        Func<TErr, ValueTask> err)
    {
        if (IsOk)
        {
            await ok(_ok);
        }
        else
        {
            await err(_err);
        }
    }

    public async ValueTask<TResult> HandleAsync<TResult>(
        Func<TOk, ValueTask<TResult>> ok,
        Func<TErr, ValueTask<TResult>> err)
    {
        return IsOk ? await ok(_ok) : await err(_err);
    }
    
    public override string ToString()
    {
        return IsOk ? $"Ok({_ok})" : $"Err({_err})";
    }
}

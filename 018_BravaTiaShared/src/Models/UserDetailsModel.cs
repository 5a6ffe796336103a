/*
 * UserDetailsResponse wraps a single UserDetailsModel, which holds a user's account name, first
 * and last names, email, phones, title, office and department.
 */
namespace BravaTia.Shared.Models;

public class UserDetailsResponse
{
    public UserDetailsModel User { get; set; }
}

public class UserDetailsModel
{
    public string UserName { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Email { get; set; }

    public string Title { get; set; }

    public string Office { get; set; }

    public string Department { get; set; }

    public string PhoneNumber { get; set; }

    public string MobilePhone { get; set; }
}

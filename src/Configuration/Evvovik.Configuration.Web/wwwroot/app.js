// Placeholder root component of the configuration web; the real front end is built elsewhere.
document.getElementById("app").textContent = "Evvovik Configuration: the front end is not part of this build.";
